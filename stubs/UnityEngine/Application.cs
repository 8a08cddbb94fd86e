// Stand-in for the Unity engine: Application. dataPath is the repository's Assets folder (settable,
// the stand-in's own addition, so tests can point it elsewhere); Quit only raises quitRequested, which
// ends EngineLoop.Run.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string assetsFolder;

        public static string dataPath
        {
            get => assetsFolder ??= FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory)
                ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            set => assetsFolder = value;
        }

        public static string consoleLogPath => Path.Combine(Path.GetDirectoryName(dataPath), "Logs", "console.log");

        public static int targetFrameRate { get; set; } = -1;

        // The stand-in's own: set by Quit, cleared by EngineLoop.Reset.
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            quitRequested = true;
        }

        // The first folder upward that holds an "Assets" folder is the repository.
        private static string FindAssets(string folder)
        {
            for (var dir = new DirectoryInfo(folder); dir != null; dir = dir.Parent)
            {
                string assets = Path.Combine(dir.FullName, "Assets");
                if (Directory.Exists(assets)) return assets;
            }
            return null;
        }
    }
}
