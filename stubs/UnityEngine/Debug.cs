// Stand-in for the Unity engine: Debug, logging to standard output (one line per message) and no-op debug drawing.
using System;

namespace UnityEngine
{
    public class Debug
    {
        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) =>
            Console.WriteLine("Error: " + exception.GetType().Name + ": " + exception.Message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(string.Format(format, args));

        // Lines are drawn in the editor's scene view only: nothing to show here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
