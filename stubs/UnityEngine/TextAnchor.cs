// Stand-in for the Unity engine: TextAnchor, where text sits in its rectangle.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2 }
}
