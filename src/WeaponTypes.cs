/// <summary>
/// One weapon kind per character class, in CharacterClasses order; a weapon drops only for a
/// player whose weaponType matches.
/// </summary>
public enum WeaponTypes
{
    WARRIOR,
    ARCHER,
    WIZARD,
    HUNTER,
    BERSERKER,
    NECROMANCER
}
