// Stand-in for the Unity engine: UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Sent in Unity when the RectTransform's size changes; the stand-in never resizes UI.
        protected virtual void OnRectTransformDimensionsChange() { }
    }
}
