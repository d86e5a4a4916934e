// Stand-in for the Unity engine: WWW, reading a local file (a path or file:// address) at once; a web address reports an error (no network).
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes = Array.Empty<byte>();

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                error = "Cannot resolve destination host";
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Cannot connect to destination host"; }
        }

        public byte[] bytes => m_Bytes;
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        // null when the request succeeded, as in Unity.
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => !isDone;
        // Frees the request's native resources in Unity: nothing is held here.
        public void Dispose() { }
    }
}
