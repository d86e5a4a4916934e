/// <summary>
/// Implicit values follow declaration order. Anything holding these as ints changes meaning if
/// members are inserted or reordered.
/// </summary>
public enum ArmorEffect
{
    mirror, // отражение
    stoneForce, //каменная кость
    asceticism, //аскетизм
    bloodAssassin, //кровь ассасина
    life, //избыток жизни
    speed_inBattle, //скорость в бою
    speed_outBattle, //скорость вне боя
    defence_undead, //защита от нежити
    defence_demons, //защита от демонов
    defence_animals, //защита от животных
    defence_humanoid //защита от humanoid
}

/// <summary>
/// BuffTypes.Control (18) and DebuffTypes.Control (3) are separate members of different types with
/// different values.
/// </summary>
public enum BuffTypes
{
    HP_reg,
    ST_reg,
    HP_mod,
    ST_mod,
    damageMod,
    HP_add,
    MP_add,
    XP_mod,
    Ressurection,
    FullDefence,
    Rage,
    BattleMad,
    RaptureOfBattle,
    HealMe,
    DieExplosion,
    PoisonDamage,
    Lvl_mod,
    MaxPets,
    Control,
    Antidot,
    Gold_mod,
    Gold_GetMe,
    AddInvSlots,
    ThrowKnife,
    GetWeapon_Torch,
    ArmorDefence_Mod,
    DamageMirror,
    DamageModMulti,
    UndeadStunOnAttack,
    PushOnEnemyAttack,
    LifeAura,
    Blood,
    XP_Mod_Temp,
    XP_And_Armor_Temp
}

public enum DebuffTypes
{
    Poison,
    ItemBroken,
    Slowly,
    Control,
    Stun,
    HunterSign,
    Pertification,
    NecroLife,
    NecroRessurection,
    MP_Seal,
    Bleeding
}
