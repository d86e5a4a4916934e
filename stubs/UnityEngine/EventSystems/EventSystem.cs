// Stand-in for the Unity engine: EventSystem, the current UI selection, telling handlers when it moves.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject m_Selected;

        // The enabled EventSystem of the scene (the last one enabled).
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject => m_Selected;

        // As in Unity: the old selection gets OnDeselect, then the new one OnSelect.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_Selected) return;
            var data = new BaseEventData(this);
            GameObject old = m_Selected;
            m_Selected = selected;
            if (old != null)
                foreach (IDeselectHandler h in old.GetComponents<IDeselectHandler>())
                    if (h is Behaviour b && b.isActiveAndEnabled) h.OnDeselect(data);
            if (selected != null)
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>())
                    if (h is Behaviour b && b.isActiveAndEnabled) h.OnSelect(data);
        }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}
