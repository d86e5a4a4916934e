// Stand-in for the Unity engine: ScriptableObject, data assets created in code or registered as resources.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }

        // Unity sends Awake and OnEnable to a ScriptableObject when it is created.
        internal void Created()
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                var m = Runtime.FindMethod(GetType(), message, 0);
                if (m == null) continue;
                try { m.Invoke(this, System.Reflection.BindingFlags.DoNotWrapExceptions, null, null, null); }
                catch (Exception e) { Runtime.LogException(e); }
            }
        }
    }
}
