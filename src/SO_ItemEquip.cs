/*
 * Base for wearable items: adds quality, slot, equip sprite, durability and a sell-price label,
 * and implements the quality roll. RandomQuality builds a bonus from the dungeon state, picks a
 * tier and calls the virtual ChangeQuality. Subclasses override ChangeQuality to scale their own
 * stats and pull effects through AddRandomEffect, then call this class's version to set colour and
 * price. The four static colours map to the tiers in rising order.
 */
using UnityEngine;
using SmartLocalization;

public class SO_ItemEquip : SO_Item 
{
	public enum Genders
	{
		He,
		She,
		It
	}



    public Qualities Quality;

    public EquipmentSlots EquipSlot;

	[TextArea]
    public string Stats;
	
	public Sprite EquipSprite = null;
   
	[Range(1, 99)]
	public int maxDurability;

	public Genders gender = Genders.He;

	public bool canBeRare = true;
	/// <summary>
	/// When false, AddRandomEffect in the subclasses adds nothing, but the tier's stat and price
	/// multipliers still apply.
	/// </summary>
	public bool useRandomQuality = true;
       
	/// <summary>
	/// Shows a fifth of Price using integer division; e.g. Price 600 shows 120.
	/// </summary>
	public string ItemPrice
	{
		get
		{
			return LanguageManager.Instance.GetTextValue("ui_price") + ": " + (this.Price / 5) + " " + LanguageManager.Instance.GetTextValue("ui_coins");
		}
		
	}

    public static Color rare1_color = new Color(0.9f, 0.6f, 0f, 1);
    public static Color rare2_color = new Color(1, 0.15f, 0, 1);
    public static Color rare3_color = new Color(0.9f, 0.0f, 0.75f, 1);
    public static Color rare4_color = new Color(0f, 0.9f, 1f, 1);
	
	/// <summary>
	/// Fills the shared fields through SO_Item.Copy, whose cast back needs itemOut to already be of
	/// this type. canBeRare and useRandomQuality are not copied.
	/// </summary>
	public static SO_ItemEquip Copy(SO_ItemEquip item, SO_ItemEquip itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemEquip>();
		}
		
		itemOut = (SO_ItemEquip)SO_Item.Copy(item, itemOut);
		itemOut.Quality = item.Quality;

		itemOut.EquipSlot = item.EquipSlot;
		itemOut.Stats = item.Stats;
		
		itemOut.EquipSprite = item.EquipSprite;
		
		itemOut.maxDurability = item.maxDurability;

		itemOut.gender = item.gender;

		return itemOut;
	}
	
	/// <summary>
	/// When copying from an ItemEquip, gender is not copied either.
	/// </summary>
	public static SO_ItemEquip Copy(ItemEquip item, SO_ItemEquip itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_ItemEquip>();
		}
		
		itemOut = (SO_ItemEquip)SO_Item.Copy(item, itemOut);
		itemOut.Quality = item.Quality;

		itemOut.EquipSlot = item.EquipSlot;
		itemOut.Stats = item.Stats;
		
		itemOut.EquipSprite = item.EquipSprite;
		
		itemOut.maxDurability = item.maxDurability;
		
		return itemOut;
	}

	/// <summary>
	/// Bonus grows by 0.00045 per dungeon level, plus 0.005 on the boss arena, clamped to 0.077.
	/// Locations from waterDung (8) on add 0.015 after the clamp, for a top of 0.092. Tiers are
	/// tried from highest to lowest, and each higher tier also needs its own extra roll.
	/// </summary>
	public static void RandomQuality(SO_ItemEquip item)
	{
        // With canBeRare false the item keeps its authored quality.
        if (!item.canBeRare)
            return;

		float r_mod = 0;
			
		r_mod += GameManager.Instance.curDungLvl*0.00045f;
		r_mod += GameManager.Instance.BossArena ? 0.005f : 0;
		r_mod = Mathf.Clamp(r_mod, 0, 0.077f);
					
		if (GameManager.Instance.location >= Locations.waterDung)
			r_mod += 0.015f;
					
		// E.g. at dungeon level 20, off the arena and before waterDung, r_mod is 0.009, so a draw
		// of 0.845 makes 0.854 and clears the UNCOMMON2 bar of 0.8485. A chance that clears no bar
		// leaves the item unchanged.
		float chance = Random.value + r_mod;

        Debug.Log(item.Name + ": " + chance + " (r_mod equals " + r_mod + ")");

		if (chance > 0.9985f && Random.value < 0.2f)
		{
			//legendary
			item.ChangeQuality(Qualities.LEGENDARY5);

            Debug.Log("!!! " + item.Name + ": IS LEGENDARY");
		}
		else
		if (chance > 0.9945f && Random.value < 0.25f)
		{
			//epic (4)
			item.ChangeQuality(Qualities.EPIC4);

            Debug.Log("!!! " + item.Name + ": IS EPIC4");
		}
		else
		if (chance > 0.9665f && Random.value < 0.35f)
		{
			//rare1 (3)
			item.ChangeQuality(Qualities.RARE3);

            Debug.Log("!!! " + item.Name + ": IS RARE3");
		}
        else
        if (chance > 0.8485f)
        {
			//rare0 (2)
			item.ChangeQuality(Qualities.UNCOMMON2);

            Debug.Log("!!! " + item.Name + ": IS UNCOMMON2");
		}
	}
	
	/// <summary>
	/// Sets the tier's colour and multiplies PriceNormal, truncating the result; e.g. 99 at
	/// UNCOMMON2 becomes 178. Other qualities keep colour and price. A repeated call multiplies
	/// again, and every call runs Resources.UnloadUnusedAssets.
	/// </summary>
	public virtual void ChangeQuality(Qualities quality)
	{
		this.Quality = quality;

        switch (quality)
        {
            case Qualities.UNCOMMON2:
                itemColor = rare1_color;
                PriceNormal = (int)(PriceNormal * 1.8f);
                break;
            case Qualities.RARE3:
                itemColor = rare2_color;
                PriceNormal = (int)(PriceNormal * 2.6f);
                break;
            case Qualities.EPIC4:
                itemColor = rare3_color;
                PriceNormal = (int)(PriceNormal * 3.8f);
                break;
            case Qualities.LEGENDARY5:
                itemColor = rare4_color;
                PriceNormal = (int)(PriceNormal * 5.6f);
                break;
            default:
                break;
        }

        Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Does nothing here, so types that do not override it, such as SO_ItemAmulet and SO_ItemRing,
	/// never gain effects.
	/// </summary>
	public virtual void AddRandomEffect(int count)
	{
		
	}
}
