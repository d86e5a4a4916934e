// Stand-in for the Unity engine: the event data passed to the UI handler interfaces.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        // Screen position of the pointer, in pixels.
        public Vector2 position { get; set; }
    }
}
