// Stand-in for the Unity engine: Sprite, a blank placeholder asset (only its identity and name matter here).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
}
