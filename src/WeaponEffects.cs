/// <summary>
/// Effects a weapon can carry through ItemEffectWeapon. The "С" in damageСurse is the Cyrillic
/// letter, as the callers write it.
/// </summary>
public enum WeaponEffects
{
    damageFire,
    damagePoison,
    damageMagic,
    damageСurse,
    damageMod_Undead,
    damageMod_Demons,
    vamp_hp,
    vamp_mp,
    destroyContainers,
    slowly,
    trauma,
    stan,
    xp_mod,
    bossKilling,
    murderer,
    antimagic,
    reaper,
    pain,
    hunter
}
