/// <summary>
/// Tile map of one generated floor. Every cell starts empty (value 0); generation carves floor
/// tiles, and NormalizeMap then walls in every empty cell that touches floor.
/// </summary>
public class Floor
{
    private c.TileTypes[,] tiles;

    public Floor(int width, int height)
    {
        tiles = new c.TileTypes[width, height];
    }

    public int GetWidth()
    {
        return tiles.GetLength(0);
    }

    public int GetHeight()
    {
        return tiles.GetLength(1);
    }

    /// <summary>
    /// Cells outside the map read as empty, so neighbour checks at the edge need no bounds test.
    /// </summary>
    public c.TileTypes GetTile(int x, int y)
    {
        if (x < 0 || y < 0 || x >= GetWidth() || y >= GetHeight())
        {
            return c.TileTypes.empty;
        }
        return tiles[x, y];
    }

    public void SetTile(int x, int y, c.TileTypes type)
    {
        tiles[x, y] = type;
    }

    /// <summary>
    /// Takes a corner and a size, like Room: FillArea(10, 5, 20, 4, t) sets x 10..14 and y 20..23.
    /// </summary>
    public void FillArea(int x1, int width, int y1, int height, c.TileTypes type)
    {
        for (int x = x1; x < x1 + width; x++)
        {
            for (int y = y1; y < y1 + height; y++)
            {
                tiles[x, y] = type;
            }
        }
    }

    public void ClearMap()
    {
        for (int x = 0; x < GetWidth(); x++)
        {
            for (int y = 0; y < GetHeight(); y++)
            {
                tiles[x, y] = c.TileTypes.empty;
            }
        }
    }

    /// <summary>
    /// Turns every empty cell with a floor tile among its eight neighbours into a wall, so floor
    /// is always closed in, corners included.
    /// </summary>
    public void NormalizeMap()
    {
        for (int x = 0; x < GetWidth(); x++)
        {
            for (int y = 0; y < GetHeight(); y++)
            {
                if (tiles[x, y] == c.TileTypes.empty && NextToFloor(x, y))
                {
                    tiles[x, y] = c.TileTypes.wall;
                }
            }
        }
    }

    private bool NextToFloor(int x, int y)
    {
        for (int i = x - 1; i <= x + 1; i++)
        {
            for (int j = y - 1; j <= y + 1; j++)
            {
                if (GetTile(i, j) == c.TileTypes.floor)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
