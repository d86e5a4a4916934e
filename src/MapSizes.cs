namespace c
{
    /// <summary>
    /// Each value is a number of tiles: (int)width + 8 and (int)height + 8 give the generated
    /// grid, so _40 by _30 makes a 48 by 38 floor.
    /// </summary>
    public enum MapSizes
    {
        _20 = 20,
        _30 = 30,
        _40 = 40,
        _50 = 50,
        _60 = 60,
        _70 = 70,
        _80 = 80
    }
}
