// Stand-in for the Unity engine: Gizmos, editor-only drawing (keeps the color, draws nothing).
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
