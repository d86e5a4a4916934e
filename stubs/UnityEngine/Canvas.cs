// Stand-in for the Unity engine: Canvas, the root of a UI hierarchy (nothing is drawn).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
