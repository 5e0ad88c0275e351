// Stand-in for UnityEngine.Application: the player's paths, platform and settings.
// persistentDataPath comes from the environment variable PERSISTENT_DATA_PATH.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public static class Application
    {
        static string persistent;

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", productName);
                    }
                    Directory.CreateDirectory(path);
                    persistent = Path.GetFullPath(path);
                }
                return persistent;
            }
        }

        // the project folder's Assets, as in the editor
        public static string dataPath => Path.GetFullPath("Assets");

        public static bool isPlaying => true;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        // set by the program that plays the scenes (the project's settings)
        public static string productName { get; set; } = "Player";

        public static string version { get; set; } = "1.0";

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void Quit() { EngineLoop.RequestQuit(); }

        // forgets the cached path, for a new run with another PERSISTENT_DATA_PATH
        internal static void ResetPaths() { persistent = null; }
    }
}
