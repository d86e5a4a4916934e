/// <summary>
/// Names are localization keys ("itemClass_" + name). The underscored classes mark the special
/// crystal-shop items.
/// </summary>
public enum ItemsClasses
{
    Usable,
    Melee,
    Distance,
    Shield,
    Arrow,
    Book,
    Armor,
    Helmet,
    Amulet,
    Ring,
    Trash,
    _OBLIVION,
    _OBLIVIONGREAT,
    _ADD_XP,
    _ADD_XP_GREAT
}
