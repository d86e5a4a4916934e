using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cave floors. Generate grows a cave with a cellular automaton and keeps its largest connected
/// part (the caller then places everything with RandomGen); GenerateCats builds rooms and
/// corridors like the catacombs and fills them room by room.
/// </summary>
public class GenerateCave : Generation
{
    public void Generate()
    {
        Init();

        sizeX = (int)GM.width + 8;
        sizeY = (int)GM.height + 8;

        if (GameManager.Instance.WG == null)
        {
            GameManager.Instance.WG = GameManager.Instance.GetComponent<WorldGrid>();
        }
        GameManager.Instance.WG.InitGrid(sizeX, sizeY);

        floor = new Floor(sizeX, sizeY);
        rooms.Clear();

        // A cave whose largest part covers less than a third of the map is grown again. Only
        // UnityEngine.Random is used, so a restored Random.state gives the same cave.
        int attempts = 0;
        do
        {
            floor.ClearMap();
            bool[,] open = RandomCells();
            for (int i = 0; i < 5; i++)
            {
                open = Smooth(open);
            }
            attempts++;
            if (KeepLargestCave(open) >= (sizeX - 8) * (sizeY - 8) / 3)
            {
                break;
            }
        }
        while (attempts < 10);

        floor.NormalizeMap();
        BuildFloor(floor);
    }

    public void GenerateCats()
    {
        Init();
        GenerateWalls();
        BuildOtherForRooms();
    }

    /// <summary>
    /// Open cells stay at least 4 tiles from the edge, so the walls added around them fit in the
    /// map and neighbour reads at x - 1 or y + 1 stay inside it.
    /// </summary>
    bool[,] RandomCells()
    {
        bool[,] open = new bool[sizeX, sizeY];
        for (int x = 4; x < sizeX - 4; x++)
        {
            for (int y = 4; y < sizeY - 4; y++)
            {
                open[x, y] = Random.value > 0.45f;
            }
        }
        return open;
    }

    /// <summary>
    /// A cell with more than four closed neighbours closes, with fewer than four it opens.
    /// </summary>
    bool[,] Smooth(bool[,] open)
    {
        bool[,] result = new bool[sizeX, sizeY];
        for (int x = 4; x < sizeX - 4; x++)
        {
            for (int y = 4; y < sizeY - 4; y++)
            {
                int closed = 0;
                for (int i = x - 1; i <= x + 1; i++)
                {
                    for (int j = y - 1; j <= y + 1; j++)
                    {
                        if ((i != x || j != y) && !open[i, j])
                        {
                            closed++;
                        }
                    }
                }
                result[x, y] = closed > 4 ? false : closed < 4 ? true : open[x, y];
            }
        }
        return result;
    }

    /// <summary>
    /// Marks as floor only the largest group of open cells joined side by side (creatures cannot
    /// pass between diagonal walls), so the player and the stairs always share one cave. Returns
    /// its size in tiles.
    /// </summary>
    int KeepLargestCave(bool[,] open)
    {
        int[,] group = new int[sizeX, sizeY];
        int groupsCount = 0, bestGroup = 0, bestSize = 0;
        Queue<Vector2Int> queue = new Queue<Vector2Int>();

        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                if (!open[x, y] || group[x, y] != 0)
                {
                    continue;
                }

                groupsCount++;
                int size = 0;
                group[x, y] = groupsCount;
                queue.Enqueue(new Vector2Int(x, y));
                while (queue.Count > 0)
                {
                    Vector2Int cell = queue.Dequeue();
                    size++;
                    TryAdd(open, group, queue, cell.x - 1, cell.y, groupsCount);
                    TryAdd(open, group, queue, cell.x + 1, cell.y, groupsCount);
                    TryAdd(open, group, queue, cell.x, cell.y - 1, groupsCount);
                    TryAdd(open, group, queue, cell.x, cell.y + 1, groupsCount);
                }

                if (size > bestSize)
                {
                    bestSize = size;
                    bestGroup = groupsCount;
                }
            }
        }

        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                if (bestGroup != 0 && group[x, y] == bestGroup)
                {
                    floor.SetTile(x, y, c.TileTypes.floor);
                }
            }
        }
        return bestSize;
    }

    void TryAdd(bool[,] open, int[,] group, Queue<Vector2Int> queue, int x, int y, int index)
    {
        if (open[x, y] && group[x, y] == 0)
        {
            group[x, y] = index;
            queue.Enqueue(new Vector2Int(x, y));
        }
    }
}
