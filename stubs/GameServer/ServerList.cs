// Stand-in for the game server: the server list BootScreen reads from CodexURL.VERSIONINFO_URL +
// "version.json" (ServerParams: Shared + Items). Every URL in it points back at this server.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ServerList
    {
        public static string Build(string baseUrl, GameState state)
        {
            int parallel = (int)state.Server["parallel_dlnum"];
            var items = new JArray();
            foreach (var server in state.Server["servers"])
            {
                items.Add(new JObject
                {
                    ["name"] = server["name"],
                    ["android_gameserverurl"] = baseUrl + GameServerHost.BattlePath,
                    ["android_appgameserverurl"] = baseUrl + GameServerHost.AppPath,
                    ["ios_gameserverurl"] = baseUrl + GameServerHost.BattlePath,
                    ["ios_appgameserverurl"] = baseUrl + GameServerHost.AppPath,
                    ["iosstoreurl"] = baseUrl + "/store/ios",
                    ["androidstoreurl"] = baseUrl + "/store/android",
                    ["ios_storereviewurl"] = baseUrl + "/store/ios/review",
                    ["android_storereviewurl"] = baseUrl + "/store/android/review",
                    ["sqexbridgeurl"] = baseUrl + "/bridge",
                    ["sqexbridgewebsiteurl"] = baseUrl + "/bridge/website",
                    ["rev"] = server["rev"],
                });
            }
            var list = new JObject
            {
                ["Shared"] = new JObject
                {
                    ["parallel_dlnum_android_jp"] = parallel, ["parallel_dlnum_android_en"] = parallel,
                    ["parallel_dlnum_ios_jp"] = parallel, ["parallel_dlnum_ios_en"] = parallel,
                },
                ["Items"] = items,
            };
            return list.ToString(Formatting.None);
        }
    }
}
