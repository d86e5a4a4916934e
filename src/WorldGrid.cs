using UnityEngine;

/// <summary>
/// Passability grid of the current floor (on the GameController object). Generated floors fill it
/// tile by tile through Generation.CreateTile, indexed by world coordinates; fixed arenas fill it
/// from the scene's obstacle colliders with GenerateGrid.
/// </summary>
public class WorldGrid : MonoBehaviour
{
    /// <summary>
    /// Layers whose colliders block a cell in GenerateGrid (the walls).
    /// </summary>
    public LayerMask obstaclesMask;

    public bool[,] passageMap;

    /// <summary>
    /// Allocates an all-blocked grid; cells become passable as floor tiles are built.
    /// </summary>
    public void InitGrid(int sizeX, int sizeY)
    {
        passageMap = new bool[sizeX, sizeY];
    }

    /// <summary>
    /// For a fixed layout: cell [x, y] stands for world point (minX + x, minY + y) and is passable
    /// when no obstacle collider lies on that point.
    /// </summary>
    public void GenerateGrid(int minX, int minY, int sizeX, int sizeY)
    {
        passageMap = new bool[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                passageMap[x, y] = Physics2D.OverlapCircle(new Vector2(minX + x, minY + y), 0.4f, obstaclesMask) == null;
            }
        }
    }
}
