/// <summary>
/// Enumerations for archer skill choices by attack type, the playable character classes, daily XP
/// bonus values (100 up to 200 for days one to five) and equipment slots.
/// </summary>
public enum ArcherSkillsSpeed
{
    speedArchMain,
    speedArchNoStunAttack,
    MultiArchAttack
}

public enum ArcherSkillsStrength
{
    strengthArchMain,
    stealthArchAttack,
    througArchAttack
}

public enum ArcherSkillsSpecial
{
    stealth,
    roll,
    explosion
}

public enum CharacterClasses
{
    WARRIOR,
    ARCHER,
    WIZARD,
    HUNTER,
    BERSERKER,
    NECROM
}

public enum DAILY_XP_BONUSES
{
    DAY1 = 100,
    DAY2 = 120,
    DAY3 = 150,
    DAY4 = 170,
    DAY5 = 200
}

public enum EquipmentSlots
{
    Ring1,
    Head,
    Amulet,
    Shield,
    Body,
    Weapon,
    Bow,
    Arrows,
    Staff,
    Book
}
