// The start: does the engine's part and no more. It sets the data folder (PlayerPrefs and caches) and
// the Resources folder (src/Resources), builds the first scene and runs the frame loop with the typed
// commands read from standard input. Usage: Player [--debug] [--data DIR] [--resources DIR]; --debug starts
// a debug client (CodexFlags.IS_DEBUG_MENU_USE: the debug menu and canvas, DebugPanel's commands).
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
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--debug")
                {
                    Codex.Operation.CodexFlags.IS_DEBUG_MENU_USE = true;
                    i--;
                }
                else if (i + 1 == args.Length) return Usage();
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--resources") resources = args[i + 1];
                else return Usage();
            }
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
            Console.Error.WriteLine("usage: Player [--debug] [--data DIR] [--resources DIR]");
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
