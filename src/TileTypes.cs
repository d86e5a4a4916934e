namespace c
{
    /// <summary>
    /// empty must stay 0: a new Floor starts with every cell at the default value, so unset cells
    /// read as empty.
    /// </summary>
    public enum TileTypes
    {
        empty,
        floor,
        wall,
        bg
    }
}
