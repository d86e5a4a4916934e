// Stand-in for the Unity engine: TileBase, Tile, GridLayout and Tilemap, which stores tiles by cell (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
    }

    public sealed class Tilemap : GridLayout
    {
        private Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();

        // A null tile clears the cell.
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) m_Tiles.Remove(position);
            else m_Tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => m_Tiles.TryGetValue(position, out TileBase tile) ? tile : null;
    }
}

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
    }
}
