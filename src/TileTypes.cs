namespace c
{
    /// <summary>
    /// empty must stay 0: a new Floor starts with every cell empty, and generation tests
    /// (int)GetTile(x, y) == 0 for unset cells.
    /// </summary>
    public enum TileTypes
    {
        empty,
        floor,
        wall,
        bg
    }
}
