/// <summary>
/// Each enum is the chosen skill of one attack slot, saved as an int (curSkill2_spd, _str, _spc),
/// so the order is the slot order and 0 is the skill every wizard starts with (fireball, shield,
/// black fire).
/// </summary>
public enum WizardSkillsSpeed
{
    speedWizFireball,
    speedWizLightball,
    speedWizLightblade
}

public enum WizardSkillsStrength
{
    strengthWizAttackShield,
    strengthWizControl,
    strengthWizDeadExplosion
}

public enum WizardSkillsSpecial
{
    blackFire,
    heal,
    inferno
}
