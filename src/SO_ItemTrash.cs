/*
 * Item type with no fields of its own. Its price label shows the full Price including the shop
 * bonus, whereas equipment shows a fifth.
 */
using UnityEngine;
using SmartLocalization;

public class SO_ItemTrash : SO_Item 
{
	public string ItemPrice
	{
		get
		{
			return LanguageManager.Instance.GetTextValue("ui_price") + ": " + this.Price + " " + LanguageManager.Instance.GetTextValue("ui_coins");
		}
	}

	/// <summary>
	/// Creates the SO_ItemTrash first so that SO_Item.Copy fills it in place and the cast back
	/// succeeds.
	/// </summary>
	public static SO_ItemTrash Copy(SO_ItemTrash item, SO_ItemTrash itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemTrash>();
		}
		
		itemOut = (SO_ItemTrash)SO_Item.Copy(item, itemOut);

		return itemOut;
	}
	
	public static SO_ItemTrash Copy(ItemTrash item, SO_ItemTrash itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemTrash>();
		}
		
		itemOut = (SO_ItemTrash)SO_Item.Copy(item, itemOut);
		
		return itemOut;
	}
}
