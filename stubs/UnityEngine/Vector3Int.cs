// Stand-in for the Unity engine: Vector3Int, an integer 3D coordinate (tilemap cells).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3Int : IEquatable<Vector3Int>
    {
        // Fields rather than properties, so JsonUtility writes {"x":..,"y":..,"z":..} as Unity does.
        public int x, y, z;

        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public static bool operator ==(Vector3Int a, Vector3Int b) => a.Equals(b);
        public static bool operator !=(Vector3Int a, Vector3Int b) => !a.Equals(b);
        public bool Equals(Vector3Int other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is Vector3Int v && Equals(v);
        public override int GetHashCode() => x ^ (y << 4) ^ (z << 8);
        public override string ToString() => $"({x}, {y}, {z})";
    }
}
