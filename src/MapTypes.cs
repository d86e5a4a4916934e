namespace c
{
    /// <summary>
    /// Saved as an int in the dungeon save (locationGen), so members keep their positions; new
    /// ones go at the end. CATACOMBS is 0, the value an unknown floor name leaves in RandomMob and
    /// RandomTile.
    /// </summary>
    public enum MapTypes
    {
        CATACOMBS,
        CRYPT,
        PRISON,
        TOMB,
        WATERDUNG,
        RUINs,
        _SHOP,
        _AMBUSH,
        _TREASURY
    }
}
