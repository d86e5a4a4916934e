/*
 * An ItemEffect asset, made from the Effects menu, that holds one WeaponEffects value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Weapon Effect", menuName = "Effects/Weapon Effect", order = 2)]
public class ItemEffectWeapon : ItemEffect{

    public WeaponEffects effect;
}
