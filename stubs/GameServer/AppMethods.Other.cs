// Stand-in for the game server: the other menu's methods (the login bonus replay, the contact page's
// tags), computed from the player's state and the tables.
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private void AddOtherMethods()
        {
            table["home/loginbonusprog"] = LoginBonusProgress;
            table["session/bridge/goodbye"] = Goodbye;
        }

        /// <summary>
        /// The login bonuses the player is in now, each at the step last taken (days, pos) with that
        /// step's rewards: campaigns of Loginbonus_group open now that session/login has stepped.
        /// Nothing is granted again.
        /// </summary>
        private JObject LoginBonusProgress(RpcParams p)
        {
            long now = state.Now;
            var progress = state.Player["loginbonus"] as JObject ?? new JObject();
            var result = new JArray();
            foreach (var group in state.Table("Loginbonus_group").Properties().Select(g => (JObject)g.Value))
            {
                var mine = progress[(string)group["ID"]] as JObject;
                if (mine == null || (int)mine["days"] == 0 || !TimeActive((int)group["tm_id"], now)) continue;
                int days = (int)mine["days"];
                string tabKey = CultureInfo.InvariantCulture.TextInfo.ToTitleCase((string)group["catalog_tab"]);
                var step = state.Table("Loginbonus_catalog_dict")[tabKey] is JObject tab ? CatalogDay(tab, days) : null;
                var rewards = new JArray((step?["reward"] ?? new JArray()).Select(r =>
                    new JObject { ["item_type"] = r["type"], ["item_id"] = r["id"], ["item_num"] = r["num"] }));
                result.Add(new JObject { ["bonus_id"] = group["ID"], ["days"] = days, ["pos"] = days, ["rewards"] = rewards });
            }
            return new JObject { ["loginbonus_get"] = result };
        }

        /// <summary>
        /// params: [nativeSessionId, 0]. The tags the support page takes for this player: its native
        /// tag name and a key issued now, and the paid coins held.
        /// </summary>
        private JObject Goodbye(RpcParams p)
        {
            if (string.IsNullOrEmpty(p.Str(0)) || p.Str(0) != state.NativeToken) throw RpcError.Game("rc_session_error");
            string key = state.NewId("k");
            return new JObject
            {
                ["goodbye"] = new JObject
                {
                    ["hasPaidCoins"] = state.Player["userdata"]["coin_paid"],
                    ["nativeTagName"] = state.Player["people_get"]["nativeTagName"],
                    ["keyTagName"] = key,
                },
            };
        }
    }
}
