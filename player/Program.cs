// The start: does the engine's part and no more. It sets the data folder (PlayerPrefs and caches) and
// the Resources folder (src/Resources), builds the first scene and runs the frame loop with the typed
// commands read from standard input. Usage: Player [--data DIR] [--resources DIR]
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "codex-player");
            string resources = FindResources();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--resources") resources = args[i + 1];
                else return Usage();
            }
            if (args.Length % 2 != 0) return Usage();
            if (resources == null || !Directory.Exists(resources))
            {
                Console.Error.WriteLine("no Resources folder (src/Resources); give --resources DIR");
                return 2;
            }

            Application.SetDataFolder(data);
            Resources.Folder = resources;
            FirstScene.Build();
            FirstScene.AddScreenLine();
            EngineCommands.RunCommands(Console.In);
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: Player [--data DIR] [--resources DIR]");
            return 2;
        }

        // src/Resources of the checkout the program was built from: the first parent of the build
        // folder that holds it.
        static string FindResources()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }
    }
}
