// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, SendMessage).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public void SendMessage(string methodName) => Runtime.SendMessage(m_GameObject, methodName, Array.Empty<object>());
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        // Used by the engine's own EventSystem.
        internal bool isActiveAndEnabled => m_Enabled && !destroyed && gameObject.activeInHierarchy;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Runtime.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => Runtime.StartCoroutine(this, Runtime.Call(this, methodName) as IEnumerator);
        /// <summary>
        /// Unity also has StopCoroutine overloads taking a Coroutine or a method name; here only
        /// the IEnumerator form exists.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutines(this, routine);
        public void StopAllCoroutines() => Runtime.StopCoroutines(this, null);
        public void Invoke(string methodName, float time) => Runtime.Invoke(this, methodName, time);
        public static void print(object message) => Debug.Log(message);
    }
}
