// Stand-in engine internals, host-facing: the typed commands, one a line ("verb rest-of-line").
// Built in: wait SECONDS, pause SECONDS, quit, back, screen. Other stand-ins and the host add verbs (Register) and
// parts of the `screen` listing (AddScreenPart). RunCommands reads lines from a TextReader and runs
// frames between them: about a second after each command, longer while outside work is in flight,
// and (when paced) on while waiting for the next line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineCommands
    {
        static readonly Dictionary<string, Action<string>> _handlers = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(int order, Action<TextWriter> part)> _screenParts = new List<(int, Action<TextWriter>)>();

        static TextWriter _output;

        // Where command answers and the screen listing are written (the current standard output unless set).
        public static TextWriter Output
        {
            get => _output ?? Console.Out;
            set => _output = value;
        }

        static EngineCommands()
        {
            Register("wait", rest =>
            {
                if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s))
                    throw new ArgumentException("usage: wait SECONDS");
                EngineLoop.RunFor(s);
            });
            Register("pause", rest =>
            {
                if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s) || s < 0)
                    throw new ArgumentException("usage: pause SECONDS");
                EngineLoop.PauseFor(s);
            });
            Register("quit", _ => Application.Quit());
            Register("back", _ => Input.PressKey(KeyCode.Escape));
            Register("screen", _ => PrintScreen());
        }

        // Adds or replaces the handler of a verb; the handler gets the rest of the line, trimmed.
        public static void Register(string verb, Action<string> handler) => _handlers[verb] = handler;

        // Adds a part of the `screen` listing; parts print in ascending order.
        public static void AddScreenPart(int order, Action<TextWriter> part)
        {
            _screenParts.Add((order, part));
            _screenParts.Sort((a, b) => a.order.CompareTo(b.order));
        }

        public static IEnumerable<string> Verbs => _handlers.Keys;

        // Runs one command line; answers false (and says why) for an unknown verb or a failed command.
        public static bool Execute(string line)
        {
            line = line?.Trim() ?? "";
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (!_handlers.TryGetValue(verb, out var handler))
            {
                Output.WriteLine($"unknown command: {verb} (known: {string.Join(", ", _handlers.Keys.OrderBy(k => k))})");
                return false;
            }
            try
            {
                handler(rest);
                return true;
            }
            catch (Exception e)
            {
                Output.WriteLine($"{verb} failed: {e.Message}");
                return false;
            }
        }

        static void PrintScreen()
        {
            if (_screenParts.Count == 0)
            {
                Output.WriteLine("objects: " + string.Join(", ", EngineWorld.RootObjects().Where(g => g.activeInHierarchy).Select(g => g.name)));
                return;
            }
            foreach (var (_, part) in _screenParts.ToArray()) part(Output);
        }

        // Reads commands one a line and runs them on this thread, running frames in between, until the
        // input ends or the game quits; then sends OnApplicationQuit.
        public static void RunCommands(TextReader reader, bool echo = true)
        {
            var lines = new BlockingCollection<string>();
            var thread = new Thread(() =>
            {
                try
                {
                    string l;
                    while ((l = reader.ReadLine()) != null) lines.Add(l);
                }
                catch (Exception) { }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "command reader" };
            thread.Start();
            while (!EngineLoop.QuitRequested)
            {
                // Unpaced runs (tests) wait for the next line without running frames, so runs repeat exactly.
                if (lines.TryTake(out var line, EngineLoop.Paced ? 0 : Timeout.Infinite))
                {
                    if (echo && line.Trim().Length > 0) Output.WriteLine("> " + line.Trim());
                    Execute(line);
                    var verb = line.Trim().Split(' ')[0].ToLowerInvariant();
                    if (verb != "wait" && verb != "quit" && verb.Length > 0 && !verb.StartsWith("#")) EngineLoop.Settle();
                    continue;
                }
                if (lines.IsCompleted) break;
                EngineLoop.RunFrame();
            }
            EngineLoop.Shutdown();
        }
    }
}
