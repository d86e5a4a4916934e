/// <summary>
/// Each enum is the chosen skill of one attack slot, saved as an int (curSkill5_spd, _str, _spc),
/// so the order is the slot order and 0 is the skill every necromancer starts with.
/// </summary>
public enum NecromSkillSpeed
{
    necrSpdDefence,
    necrSpdFlame,
    necrSpdSoul
}

public enum NecromSkillStrength
{
    necrStrSpawner,
    necrStrBlood,
    necrStrRessurection
}

public enum NecromSkillSpecial
{
    necrSkeleton,
    necrSkeletonArcher,
    necrSkeletonZombie
}
