/*
 * Equipment subtype that adds nothing to ItemEquip.
 */
using UnityEngine;
using SmartLocalization;

public class ItemRing : ItemEquip
{
}
