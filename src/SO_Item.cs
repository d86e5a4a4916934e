/*
 * Defines the base item asset, which holds localized titles and descriptions, an icon, a price, a
 * class, a colour and the prefab used to spawn the item in the world. Each subclass creates an
 * instance of its own type and then calls Copy here to fill in the shared fields. CreateDrop
 * spawns the prefab and gives the item to its ItemDrop component. CanGenerateItem decides whether
 * a loot roll may produce this item, based on the player's gear and the current dungeon or boss
 * level.
 */
using UnityEngine;
using SmartLocalization;

public class SO_Item : ScriptableObject
{
	public int id = 0;
	public string TitleRU;
	public string TitleEN;
	public string Name;
	
	public Sprite Icon = null;
	
	/// <summary>
	/// Base price as authored. Price adds the shop bonus on top of it, and quality changes in
	/// SO_ItemEquip multiply this field directly.
	/// </summary>
	public int PriceNormal;
	public int Price
	{
		get
		{
			// Usable items always return the base price. Every other type gains 5% per bld_shop
			// level, floored; e.g. PriceNormal 500 at level 4 gives 500 × 1.2 = 600.
			if (this is SO_ItemUsable)
			{
				return PriceNormal;
			}
			
			return Mathf.FloorToInt(PriceNormal * (1 + 0.05f * FileBasedPrefs.GetInt("bld_shop", 0)));
		}
		set
		{
			// Writes the base price straight through, so reading Price afterwards applies the shop
			// bonus on top again.
			PriceNormal = value;
		}
	}

	public ItemsClasses itemClass;
	
	/// <summary>
	/// Prefab that CreateDrop instantiates. Both Copy overloads reset it to Drop/_DropItem from
	/// Resources.
	/// </summary>
	[SerializeField]
	GameObject dropObj = null;
	
	public string savingObjectPath;
	
	public bool unique = false;
	public bool CanBeRecipe = true;
	
	[TextArea]
	public string DescriptionRU;
	
	[TextArea]
	public string DescriptionEN;
	
	public string DescriptionRU_short;
	public string DescriptionEN_short;
	
	/// <summary>
	/// Colour for items with no quality tier; SO_ItemEquip.ChangeQuality replaces it for each tier.
	/// </summary>
	public Color itemColor = new Color(0.9f, 0.9f, 0.9f, 1);
	
	public static SO_Item Copy(SO_Item item, SO_Item itemOut)
	{
		// Subclass Copy methods pass in an instance they have already created, so this branch only
		// makes a plain SO_Item when the method is called directly with null.
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_Item>();
		}
		
		itemOut.id = item.id;
		itemOut.TitleRU = item.TitleRU;
		itemOut.TitleEN = item.TitleEN;
		
		itemOut.Name = item.Name;
		itemOut.Icon = item.Icon;
		
		itemOut.PriceNormal = item.PriceNormal;
		
		itemOut.itemClass = item.itemClass;
		
		itemOut.unique = item.unique;
		
		itemOut.DescriptionRU = item.DescriptionRU;
		itemOut.DescriptionEN = item.DescriptionEN;
		
		itemOut.DescriptionRU_short = item.DescriptionRU_short;
		itemOut.DescriptionEN_short = item.DescriptionEN_short;
		
		itemOut.savingObjectPath = item.savingObjectPath;
		
		itemOut.name = item.name;
		
		itemOut.itemColor = item.itemColor;
		
		// dropObj is never taken from the source but always reloaded from Resources, and it
		// becomes null if that asset is missing or is not a GameObject.
		itemOut.dropObj = Resources.Load("Drop/_DropItem") as GameObject;
		
		return itemOut;
	}
	
	/// <summary>
	/// Same mapping from an Item, except that savingObjectPath, the object name and itemColor keep
	/// whatever values itemOut already had.
	/// </summary>
	public static SO_Item Copy(Item item, SO_Item itemOut)
	{
		if (itemOut == null)
		{
			itemOut = ScriptableObject.CreateInstance<SO_Item>();
		}
		
		itemOut.id = item.id;
		itemOut.TitleRU = item.TitleRU;
		itemOut.TitleEN = item.TitleEN;
		
		itemOut.Name = item.Name;
		itemOut.Icon = item.Icon;
		
		itemOut.PriceNormal = item.PriceNormal;
		
		itemOut.itemClass = item.itemClass;
		
		itemOut.unique = item.unique;
		
		itemOut.DescriptionRU = item.DescriptionRU;
		itemOut.DescriptionEN = item.DescriptionEN;
		
		itemOut.DescriptionRU_short = item.DescriptionRU_short;
		itemOut.DescriptionEN_short = item.DescriptionEN_short;

		itemOut.dropObj = Resources.Load("Drop/_DropItem") as GameObject;

		return itemOut;
	}
	
	/// <summary>
	/// Drop effect is chosen by runtime type: equipment, then usable, otherwise trash. dropObj must
	/// be set, through Copy or the inspector, or Instantiate fails.
	/// </summary>
	public GameObject CreateDrop()
	{
		GameObject _drop = GameObject.Instantiate(dropObj);
		_drop.name = Name + "_drop";
		
		ItemDrop _itemDrop = _drop.GetComponent<ItemDrop>();
		// The drop receives whatever ItemDrop.ItemCopy returns for this item, unlike the
		// positioned overload, which hands over this object itself.
		_itemDrop.item     = ItemDrop.ItemCopy(this);
			
		// Any type that is neither equipment nor usable, such as SO_ItemTrash, drops as
		// ITEM_TRASH.
		_itemDrop.effect   = this is SO_ItemEquip ? ItemDrop.DropEffect.ITEM_EQUIP:
							 this is SO_ItemUsable ? ItemDrop.DropEffect.ITEM_USABLE:
															ItemDrop.DropEffect.ITEM_TRASH;
		
		return _drop;
	}
	
	/// <summary>
	/// Works like CreateDrop(), but the caller chooses the drop effect whatever the item's type.
	/// </summary>
	public GameObject CreateDrop(ItemDrop.DropEffect dropEffect)
	{
		GameObject _drop = GameObject.Instantiate(dropObj);
		_drop.name = Name + "_drop";
		
		ItemDrop _itemDrop = _drop.GetComponent<ItemDrop>();
		_itemDrop.item     = ItemDrop.ItemCopy(this);
		
		_itemDrop.effect 	= dropEffect;
		
		return _drop;
	}
	
	public GameObject CreateDrop(Vector2 position)
	{
		// Spawns the drop at the given point with no rotation; the Vector2 converts to a Vector3
		// with z = 0.
		GameObject _drop = GameObject.Instantiate(dropObj, position, Quaternion.identity);
		_drop.name = Name + "_drop";
		
		ItemDrop _itemDrop = _drop.GetComponent<ItemDrop>();
		// The drop and this asset share one instance here, so changes made through the drop affect
		// this object.
		_itemDrop.item     = this;
		
		_itemDrop.effect   = this is SO_ItemEquip ? ItemDrop.DropEffect.ITEM_EQUIP:
							 this is SO_ItemUsable ? ItemDrop.DropEffect.ITEM_USABLE:
															ItemDrop.DropEffect.ITEM_TRASH; 
		
		return _drop;
	}
	
	/// <summary>
	/// Filters come first: a weapon must match the weaponType of the Player-tagged Character, and a
	/// shield must match its charClass. Then, off the boss arena, 98.5% of rolls reject items above
	/// the cap for curDungLvl. The clauses are ORed, so the lowest cap that applies wins: 600 below
	/// level 3, 1000 below 5, 1400 below 10, 2000 below 16, and no cap from 16 on. The caps test
	/// PriceNormal, so the shop bonus is ignored. E.g. level 4 with PriceNormal 1200 fails the 1000
	/// cap.
	/// </summary>
	public bool CanGenerateItem()
	{
        // FILTERS FIRST

        if (this is SO_ItemWeapon)
            if (((SO_ItemWeapon)this).weaponType != GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().weaponType)
                return false;
        if (this is SO_ItemShield)
            if (((SO_ItemShield)this).characterClass != GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().charClass)
                return false;


        // POSSIBILITY TO GENERATE ITEM ON CURRENT DUNGEON LVL


        if (Random.value < 0.985f && !GameManager.Instance.BossArena
			   && 
				(
			     (GameManager.Instance.curDungLvl < 3 && this.PriceNormal > 600)
			     || (GameManager.Instance.curDungLvl  < 5 && this.PriceNormal > 1000)
			     || (GameManager.Instance.curDungLvl  < 10 && this.PriceNormal > 1400)
			     || (GameManager.Instance.curDungLvl  < 16 && this.PriceNormal > 2000)
				)
		)
			return false;

		// On the boss arena the cap follows curBossLvl instead and is enforced on 95% of rolls:
		// 1000 below level 3, 1400 below 5, 2000 below 10, and none from 10 on.
		if (Random.value < 0.95f && GameManager.Instance.BossArena)
		{
			if (
					(GameManager.Instance.curBossLvl < 3 && this.PriceNormal > 1000) 
					 || (GameManager.Instance.curBossLvl < 5  && this.PriceNormal > 1400) 
					 || (GameManager.Instance.curBossLvl < 10 && this.PriceNormal > 2000)
			   )
			return false;
		}

		return true;
	}
}
