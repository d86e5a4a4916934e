using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every item of the game by kind (on the Resources "ItemsDB" prefab). The equipment* and
/// usable/passive arrays are the catalogue; items and items* are the lists the shop fills with
/// what the player owns or has found.
/// </summary>
public class ItemsDataBase : MonoBehaviour
{
    public List<SO_Item> items = new List<SO_Item>();

    /// <summary>
    /// Items shown in the shop from the first run on.
    /// </summary>
    public SO_Item[] defaultItems;

    public SO_ItemUsable[] usableItems;
    public SO_ItemUsable[] passiveItems;

    [Header("Equipment")]
    public SO_ItemHead[] equipmentHead;
    public SO_ItemBody[] equipmentBody;

    public SO_ItemWeapon[] equipmentWeapon_WARRIOR;
    public SO_ItemWeapon[] equipmentWeapon_ARCHER;
    public SO_ItemWeapon[] equipmentWeapon_WIZARD;
    public SO_ItemWeapon[] equipmentWeapon_HUNTER;
    public SO_ItemWeapon[] equipmentWeapon_BERSERKER;
    public SO_ItemWeapon[] equipmentWeapon_NECROMANCER;

    public SO_ItemShield[] equipmentSecondWeapon_WARRIOR;
    public SO_ItemShield[] equipmentSecondWeapon_ARCHER;
    public SO_ItemShield[] equipmentSecondWeapon_WIZARD;
    public SO_ItemShield[] equipmentSecondWeapon_HUNTER;
    public SO_ItemShield[] equipmentSecondWeapon_NECROMANCER;

    [Header("Found or bought")]
    public List<SO_ItemHead> itemsHead = new List<SO_ItemHead>();
    public List<SO_ItemBody> itemsBody = new List<SO_ItemBody>();

    public List<SO_ItemWeapon> itemsWeapon_WARRIOR = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_ARCHER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_WIZARD = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_HUNTER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_BERSERKER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_NECROMANCER = new List<SO_ItemWeapon>();

    public List<SO_ItemShield> itemsSecondWeapon_WARRIOR = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_ARCHER = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_WIZARD = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_HUNTER = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_NECROMANCER = new List<SO_ItemShield>();
}
