// Stand-in for the Unity engine: Resources, serving the assets the host registered under a path (Host.RegisterResource).
namespace UnityEngine
{
    public sealed class Resources
    {
        public static Object Load(string path) => Runtime.resources.TryGetValue(path, out Object asset) && asset ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_IsDone = true, m_Progress = 1f };
    }
}
