// Stand-in for the Unity engine: Application (folders from GAME_FOLDER, platform, Quit raising OnApplicationQuit) and RuntimePlatform.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public class Application
    {
        // GAME_FOLDER (default: "game" beside the program) holds Data and Persistent; StreamingAssets ships beside the program.
        static string GameFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_FOLDER");
                return string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "game") : folder;
            }
        }

        static string Created(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        public static string dataPath => Created(Path.Combine(GameFolder, "Data"));
        public static string persistentDataPath => Created(Path.Combine(GameFolder, "Persistent"));
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        // No browser here: the address is logged.
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        // Sends OnApplicationQuit to the live objects, then tells the host (Host.QuitRequested).
        public static void Quit() => Runtime.Quit();
    }
}
