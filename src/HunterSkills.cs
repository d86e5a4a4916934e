/// <summary>
/// Each enum is the chosen skill of one attack slot, saved as an int (curSkill3_spd, _str, _spc),
/// so the order is the slot order and 0 is the skill every hunter starts with.
/// </summary>
public enum HunterSkillsSpeed
{
    huntAtckSpd,
    huntAtckBlood,
    huntAtckRange
}

public enum HunterSkillsStrength
{
    huntArchMain,
    huntArchMulti,
    huntArchStun
}

public enum HunterSkillsSpecial
{
    huntSpecDefence,
    huntSpecThrow,
    huntSpecSign
}
