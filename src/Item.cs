/*
 * Base data component for inventory items: id, titles, icon, price, class, drop object and
 * descriptions. Price adds a shop markup, Copy duplicates the Item-level fields, and
 * CanGenerateItem filters items against the player's character.
 */
using UnityEngine;

[System.Serializable]
[SerializeField]
[DisallowMultipleComponent]
public class Item : MonoBehaviour
{
    public int id;
    public string TitleRU;
    public string TitleEN;
    [SerializeField] private string _name;
    [SerializeField] private Sprite _icon;
    [SerializeField] private int _price;
    public ItemsClasses itemClass;
    public GameObject dropObj;

    [Header("Other (version 1.13+)")]
    [Tooltip("ОЗНАЧАЕТ, ЧТО ПРЕДМЕТ УНИКАЛЬНЫЙ И ЕГО НЕЛЬЗЯ РАЗОБРАТЬ")]
    public bool unique;
    [TextArea]
    public string DescriptionRU, DescriptionEN;
    public string DescriptionRU_short, DescriptionEN_short;

    public string Name { get { return _name; } set { _name = value; } }

    public int Price
    {
        get
        {
            // Usable items keep the raw price; others gain 5% per bld_shop level, e.g. raw 100 at
            // level 3 gives 115. PriceNormal always returns the raw value.
            return this is ItemUsable ? _price :
                // floor - чтобы при любых колебаниях округляло в минимальную сторону
                    Mathf.FloorToInt( _price * (1f+0.05f*FileBasedPrefs.GetInt("bld_shop", 0)) );
        }
        set { _price = value; }
    }

    public int PriceNormal { get { return _price;} }

    public Sprite Icon { get { return _icon; } set { _icon = value; } }

    public static Item Copy(Item item, Item itemOut)
    {
        // With no target a new GameObject holding the copy is created; only fields declared in
        // Item are copied, not those of subclasses.
        if (itemOut == null)
            itemOut = new GameObject().AddComponent<Item>();
        itemOut.id = item.id;
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut._name = item._name;
        itemOut._icon = item._icon;
        itemOut._price = item._price;
        itemOut.itemClass = item.itemClass;
        itemOut.dropObj = item.dropObj;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        return itemOut;
    }
    
    public bool CanGenerateItem() {
        Character c = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
        // Needs an object tagged Player with a Character. Weapons of another weaponType and
        // shields of another character class are rejected; every other item passes.
        if ((this is ItemWeapon && ((ItemWeapon)this).weaponType != c.weaponType) || 
            (this is ItemShield && ((ItemShield)this).characterClass != c.charClass))
            return false;

        return true;
    }
}
