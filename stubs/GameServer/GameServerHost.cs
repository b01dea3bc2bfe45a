// Stand-in for the game server: the HTTP host. Routes by path only (the host name is ignored, so
// requests that reach it through http_proxy with an absolute URI for the game's fixed host work too).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public sealed class GameServerHost : IDisposable
    {
        public const string AppPath = "/app";
        public const string BattlePath = "/battle";
        /// <summary>The asset-bundle folder: the client asks its bundles under the game server's host
        /// (AssetBundleDownloader.GetAssetBundleUrl), the manifest bundle named after the folder.</summary>
        public const string BundlePath = "/android/";
        /// <summary>The Photon relay (PhotonRelay.cs), which the PUN stand-in reaches at its proxy's address.</summary>
        public const string PhotonPath = "/photon";

        private readonly WebApplication app;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port;
        public GameState State { get; }

        private GameServerHost(WebApplication app, GameState state, int port)
        {
            this.app = app;
            State = state;
            Port = port;
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port, see Port); the player is
        /// kept in keepFile across runs when one is given.</summary>
        public static GameServerHost Start(int port, string dataDir, string keepFile = null)
        {
            var state = new GameState(dataDir, keepFile);
            var appRpc = new JsonRpcEndpoint("app", new AppMethods(state).Table, state);
            var battleRpc = new JsonRpcEndpoint("battle", new BattleMethods(state).Table, state);
            var bundles = new AssetBundles(Path.Combine(dataDir, "assetbundles.json"));

            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime>(new QuietLifetime());
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            var web = builder.Build();
            var relay = new PhotonRelay();
            web.Run(ctx => Route(ctx, appRpc, battleRpc, bundles, relay));
            web.StartAsync().GetAwaiter().GetResult();

            return new GameServerHost(web, state, new Uri(web.Urls.First()).Port);
        }

        private static async Task Route(HttpContext ctx, JsonRpcEndpoint appRpc, JsonRpcEndpoint battleRpc, AssetBundles bundles, PhotonRelay relay)
        {
            string path = ctx.Request.Path.Value ?? "/";
            int localPort = ctx.Connection.LocalPort;
            if (HttpMethods.IsGet(ctx.Request.Method) && path.EndsWith("/version.json", StringComparison.Ordinal))
            {
                string body = ServerList.Build("http://127.0.0.1:" + localPort, appRpc.State);
                Console.WriteLine("GET " + path + " -> server list");
                await Write(ctx, 200, body);
                return;
            }
            if (HttpMethods.IsGet(ctx.Request.Method) && path.EndsWith(".png", StringComparison.Ordinal))
            {
                // Art is not in this tree: an image the game downloads (a notice's banner) is a blank one.
                Console.WriteLine("GET " + path + " -> blank image");
                ctx.Response.ContentType = "image/png";
                await ctx.Response.Body.WriteAsync(BlankPng);
                return;
            }
            if (HttpMethods.IsGet(ctx.Request.Method) && path.StartsWith(BundlePath, StringComparison.Ordinal))
            {
                string bundle = bundles.Answer(path.Substring(BundlePath.Length));
                Console.WriteLine("GET " + path + (bundle == null ? " -> 404" : " -> bundle"));
                await Write(ctx, bundle == null ? 404 : 200, bundle ?? "{\"error\":\"not found\"}");
                return;
            }
            if (HttpMethods.IsPost(ctx.Request.Method) && (path == AppPath || path == AppPath + "/"))
            {
                await Write(ctx, 200, Call(ctx, appRpc, await ReadBody(ctx)));
                return;
            }
            if (HttpMethods.IsPost(ctx.Request.Method) && (path == BattlePath || path == BattlePath + "/"))
            {
                await Write(ctx, 200, Call(ctx, battleRpc, await ReadBody(ctx)));
                return;
            }
            if (HttpMethods.IsPost(ctx.Request.Method) && path == PhotonPath)
            {
                await Write(ctx, 200, relay.Handle(await ReadBody(ctx)));
                return;
            }
            Console.WriteLine(ctx.Request.Method + " " + path + " -> 404");
            await Write(ctx, 404, "{\"error\":\"not found\"}");
        }

        /// <summary>
        /// A call answered for its caller: the device's cookie (given at its first call) and its session's
        /// (given when a login opens one) come with each call, as a phone keeps them.
        /// </summary>
        private static string Call(HttpContext ctx, JsonRpcEndpoint rpc, string body)
        {
            string device = ctx.Request.Cookies["device"];
            if (device == null)
            {
                device = Guid.NewGuid().ToString("N");
                ctx.Response.Cookies.Append("device", device, new CookieOptions { MaxAge = TimeSpan.FromDays(3650) });
            }
            string sid = ctx.Request.Cookies["sid"];
            string reply = rpc.Handle(body, device, sid, out string callerSid);
            if (callerSid != null && callerSid != sid) ctx.Response.Cookies.Append("sid", callerSid);
            return reply;
        }

        // A 1x1 transparent PNG.
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private static async Task<string> ReadBody(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body);
            return await reader.ReadToEndAsync();
        }

        private static Task Write(HttpContext ctx, int status, string json)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(json);
        }

        /// <summary>No console or signal handling inside the host: whoever started it stops it.</summary>
        private sealed class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(System.Threading.CancellationToken token) => Task.CompletedTask;
            public Task StopAsync(System.Threading.CancellationToken token) => Task.CompletedTask;
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }
    }
}
