/// <summary>
/// Each enum is the chosen skill of one attack slot, saved as an int (curSkill0_spd, _str, _spc),
/// so the order is the slot order and 0 is the skill every warrior starts with.
/// </summary>
public enum WarriorSkillsSpeed
{
    spd1_Humanoid,
    spd2_Undead,
    spd3_Blood
}

public enum WarriorSkillsStrength
{
    str1_Attack,
    str2_Attack360,
    str3_AttackRange
}

public enum WarriorSkillsSpecial
{
    spec1_block,
    spec2_getPain,
    spec3_hollowBlock
}
