/*
 * An equippable item type that declares nothing beyond ItemEquip.
 */
using UnityEngine;

public class ItemAmulet : ItemEquip
{
}
