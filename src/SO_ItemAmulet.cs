/*
 * Equipment type with no members beyond those of SO_ItemEquip.
 */
using UnityEngine;

public class SO_ItemAmulet : SO_ItemEquip
{
	
}
