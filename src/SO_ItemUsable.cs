/*
 * Usable item type carrying a Buff, passive flags, a use sound and a count. Its Price skips the
 * shop bonus that SO_Item applies to other types.
 */
using UnityEngine;

public class SO_ItemUsable : SO_Item 
{
	public Buff effect;
	
	public bool passive;
	public bool destroyOnUsePassive;
	
	public AudioClip useSound = null;
	
	public int count = 1;

	/// <summary>
	/// Creates the SO_ItemUsable first so the base Copy fills it and the cast succeeds. effect and
	/// useSound are assigned as references, so the copy points at the same Buff and clip.
	/// </summary>
	public static SO_ItemUsable Copy(SO_ItemUsable item, SO_ItemUsable itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemUsable>();
		}
		
		itemOut = (SO_ItemUsable)SO_Item.Copy(item, itemOut);
		itemOut.effect = item.effect;
		itemOut.passive = item.passive;
		itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
		itemOut.count = item.count;
		itemOut.useSound = item.useSound;
		
		return itemOut;
	}
	
	public static SO_ItemUsable Copy(ItemUsable item, SO_ItemUsable itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemUsable>();
		}
		
		itemOut = (SO_ItemUsable)SO_Item.Copy(item, itemOut);
		itemOut.effect = item.effect;
		itemOut.passive = item.passive;
		itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
		itemOut.count = item.count;
		itemOut.useSound = item.useSound;
		
		return itemOut;
	}
}
