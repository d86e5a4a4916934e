/*
 * Equipment type with no members beyond those of SO_ItemEquip.
 */
using UnityEngine;

public class SO_ItemRing : SO_ItemEquip
{
	
}
