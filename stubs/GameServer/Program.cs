// Stand-in for the game server: the console entry point. Usage: GameServer [--port 5080] [--data DIR] [--keep FILE]
// (--keep: the player is read from FILE when it exists and written there after each call, so it outlives the run).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            string keepFile = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") dataDir = args[i + 1];
                else if (args[i] == "--keep") keepFile = args[i + 1];
                else { Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR] [--keep FILE]"); return 2; }
            }

            var stop = new ManualResetEventSlim();
            using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, ctx => { ctx.Cancel = true; stop.Set(); });
            using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stop.Set(); });

            using (var server = GameServerHost.Start(port, dataDir, keepFile))
            {
                Console.WriteLine("GameServer listening on " + server.BaseUrl + " (data: " + dataDir + ")");
                stop.Wait();
            }
            return 0;
        }
    }
}
