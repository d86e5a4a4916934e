// Stand-in for the Unity engine: GameObject, a named, tagged, layered holder of components with activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool activeSelf = true;
        internal bool isPrefab;            // set on a prefab's root (Host.NewPrefab)
        internal bool dontDestroyOnLoad;   // set on a root by DontDestroyOnLoad
        internal int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Runtime.Register(this);
            m_Transform = rect ? new RectTransform() : new Transform();
            Runtime.Attach(this, m_Transform);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public int layer { get => m_Layer; set => m_Layer = value; }
        // Not called by the scripts; the scene code that composes objects sets tags with it (as in Unity).
        public string tag { get; set; } = "Untagged";

        public bool activeInHierarchy => !destroyed && activeSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);

        // Prefabs (and their children) live outside the scene.
        internal bool inScene => !m_Transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool before = activeInHierarchy;
            activeSelf = value;
            bool after = activeInHierarchy;
            if (before == after || !inScene) return;
            if (after) Runtime.Activate(this); else Runtime.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)Runtime.AddComponent(this, typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        // Used by the engine's own EventSystem.
        internal T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        // The object asked is searched whatever its own state; below it, a deactivated child and its
        // subtree are skipped. The game reads labels of buttons it has just hidden, which relies on this.
        public T GetComponentInChildren<T>() => FindInChildren<T>(true);
        T FindInChildren<T>(bool asked)
        {
            if (destroyed || (!asked && !activeSelf)) return default;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in m_Transform.children)
            {
                found = child.gameObject.FindInChildren<T>(false);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            CollectInChildren(list, true);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool asked)
        {
            if (destroyed || (!asked && !activeSelf)) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in m_Transform.children) child.gameObject.CollectInChildren(list, false);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SendMessage(string methodName, object value) => Runtime.SendMessage(this, methodName, new[] { value });

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Runtime.objects)
                if (!go.destroyed && go.name == name && go.activeInHierarchy && go.inScene) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Runtime.objects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy && go.inScene) return go;
            return null;
        }
    }
}
