/// <summary>
/// Each value is the bag capacity in slots, a multiple of 4 (one row of the bag grid). The bag
/// upgrade level 0 to 4 picks small to giant.
/// </summary>
public enum InventorySize
{
    small = 8,
    middle = 12,
    large = 16,
    veryLarge = 20,
    giant = 24
}
