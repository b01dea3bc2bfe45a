// Stand-in for the game server: the home's notice detail (info/detail), from server.json's notices.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private void AddHomeMethods()
        {
            table["info/detail"] = InfoDetail;
        }

        /// <summary>
        /// params: [infoId]. The whole notice (its body too) when it is shown now (startAt..endAt
        /// holds now); another id is rc_param_error.
        /// </summary>
        private JObject InfoDetail(RpcParams p)
        {
            int id = p.Int(0);
            var now = DateTimeOffset.FromUnixTimeSeconds(state.Now);
            var notice = state.Server["notices"].FirstOrDefault(n => (int)n["infoId"] == id
                && DateTimeOffset.Parse((string)n["startAt"], CultureInfo.InvariantCulture) <= now
                && now < DateTimeOffset.Parse((string)n["endAt"], CultureInfo.InvariantCulture));
            if (notice == null) throw RpcError.BadParams();
            return new JObject
            {
                ["information_detail_get"] = new JObject
                {
                    ["statusCode"] = 200,
                    ["url"] = "",
                    ["responseBody"] = notice.DeepClone(),
                },
            };
        }
    }
}
