/*
 * Armor item effect asset that adds an ArmorEffect, a Buff and the useEffectToPets flag to the
 * base fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Armor Effect", menuName = "Effects/Armor Effect", order = 3)]
public class ItemEffectArmor : ItemEffect{

    public ArmorEffect effect;
    public Buff effectBuff;
    public bool useEffectToPets;
}
