/// <summary>
/// The digit in each name is its int value: qualities are saved as ints in the dungeon save and
/// used as a price multiplier, so NONE is 0 and LEGENDARY5 is 5.
/// </summary>
public enum Qualities
{
    NONE,
    COMMON1,
    UNCOMMON2,
    RARE3,
    EPIC4,
    LEGENDARY5
}
