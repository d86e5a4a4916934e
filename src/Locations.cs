/// <summary>
/// Names are pref and localization keys. Values are saved as ints in the dungeon save and follow
/// the way down: quests tier floors by value (under 5, under 10, 10 and up) and items roll better
/// from 8 (waterDung) on. New members go at the end.
/// </summary>
public enum Locations
{
    tutorial,
    town,
    catacombs,
    crypt,
    catacombsBoss,
    prison,
    prisonBoss,
    tomb,
    waterDung,
    waterDungBoss,
    ruins,
    altarBoss,
    _shop,
    _ambush,
    _treasury
}
