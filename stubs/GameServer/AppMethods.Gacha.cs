// Stand-in for the game server: the gacha's methods (gacha/allowtoday, gacha/lottery, gacha/backlog).
// A draw takes the title's price (friend points, coins, a ticket, or the day's free draw), picks for
// each of its draw rows a rarity by the series' weights (Gacha_rarity_rate) and then an item of that
// rarity from the group's catalog (gacha_title_info_v2, the rates the client shows) by its percent,
// gives the items to the player and keeps them in the player's draw history.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        /// <summary>
        /// Gacha_title.consume_type (CONSTPARAM.Gacha_title.DEF_consume_type); any other type is paid
        /// with friend points, as the confirm dialog counts it.
        /// </summary>
        private const int ConsumeDaily = 2, ConsumeMoney = 4, ConsumeTicket = 5;

        private readonly Random gachaRandom = new Random();

        private void AddGachaMethods()
        {
            table["gacha/allowtoday"] = _ => new JObject { ["allow_today_gacha"] = DailyDrawn() ? 0 : 1 };
            table["gacha/lottery"] = GachaLottery;
            table["gacha/backlog"] = _ => new JObject { ["gacha_backlog"] = state.List("gacha_backlog") };
        }

        /// <summary>Whether the day's free draw (UTC day) has been taken.</summary>
        private bool DailyDrawn() => (long?)state.Player["gacha_daily_day"] == state.Now / 86400;

        /// <summary>
        /// params: [gacha title ID]. A title outside its group's period or unknown is a bad call; too
        /// few points, coins or tickets is rc_not_enough_point, a second free draw on a day
        /// rc_already_received, a guardian box already over its size rc_guardian_box_full (as the
        /// client checks before it asks). The result carries
        /// gacha_lottery (main: the items drawn, omake: none), the userdata and the tickets.
        /// </summary>
        private JObject GachaLottery(RpcParams p)
        {
            var title = state.Row("Gacha_title", p.Int(0)) ?? throw RpcError.BadParams();
            var group = state.Row("Gacha_group", (int)title["gacha_group_id"]) ?? throw RpcError.BadParams();
            long now = state.Now;
            if (!TimeActive((int)group["tm_id"], now)) throw RpcError.BadParams();
            var ud = (JObject)state.Player["userdata"];
            int guardians = state.List("guardian").Count;
            int boxMax = ((int?)state.Row("Playerrank", (int)ud["rank"])?["gd_max"] ?? 0) + (int)ud["ext_guardian"];
            if (guardians > boxMax) throw RpcError.Game("rc_guardian_box_full");
            Pay(title, ud, now);

            var known = new HashSet<int>(state.List("guardian").Select(g => (int)g["guardian_id"]));
            var main = new JArray();
            foreach (var row in title["t"] ?? new JArray())
            {
                if (gachaRandom.Next(100) >= (int)row["rate"]) continue;
                for (int i = 0; i < (int)row["nums"]; i++)
                    main.Add(Draw(group, (int)row["itemtype"], (int)row["rarity_series"], known, now));
            }
            var backlog = (JArray)(state.Player["gacha_backlog"] ??= new JArray());
            foreach (JObject item in main.Reverse())
            {
                var kept = (JObject)item.DeepClone();
                kept["gt"] = title["ID"];
                kept["tm"] = now;
                backlog.Insert(0, kept);
            }
            return new JObject
            {
                ["gacha_lottery"] = new JObject { ["main"] = main, ["omake"] = new JArray() },
                ["userdata"] = state.Userdata(),
                ["item_ticket"] = state.List("item_ticket"),
            };
        }

        /// <summary>Takes the title's price from the player, or refuses the draw.</summary>
        private void Pay(JObject title, JObject ud, long now)
        {
            int price = (int)title["consume_num"];
            switch ((int)title["consume_type"])
            {
                case ConsumeDaily:
                    if (DailyDrawn()) throw RpcError.Game("rc_already_received");
                    state.Player["gacha_daily_day"] = now / 86400;
                    break;
                case ConsumeMoney:
                    int free = (int)ud["coin_free"], paid = (int)ud["coin_paid"];
                    if (free + paid < price) throw RpcError.Game("rc_not_enough_point");
                    int fromFree = Math.Min(free, price);
                    ud["coin_free"] = free - fromFree;
                    ud["coin_paid"] = paid - (price - fromFree);
                    break;
                case ConsumeTicket:
                    var ticket = ((JArray)(state.Player["item_ticket"] ?? new JArray())).Cast<JObject>()
                        .FirstOrDefault(t => (int)t["id"] == (int)title["consume_item_id"]);
                    if (ticket == null || (int)ticket["num"] < price) throw RpcError.Game("rc_not_enough_point");
                    ticket["num"] = (int)ticket["num"] - price;
                    break;
                default:
                    if ((int)ud["friend_point"] < price) throw RpcError.Game("rc_not_enough_point");
                    ud["friend_point"] = (int)ud["friend_point"] - price;
                    break;
            }
        }

        /// <summary>
        /// One item: a rarity by the series' weights, then an item of that type and rarity from the
        /// group's catalog by its percent; a guardian joins the player's box (newer when its kind is new).
        /// </summary>
        private JObject Draw(JObject group, int itemType, int series, HashSet<int> known, long now)
        {
            var rates = state.Table("Gacha_rarity_rate").Properties().Select(r => (JObject)r.Value)
                .Where(r => (int)r["rarity_series_id"] == series).ToList();
            if (rates.Count == 0) throw RpcError.BadParams();
            int rarity = (int)Pick(rates, r => (double)r["weight"])["rarity"];
            var catalog = state.Table("gacha_title_info_v2").Properties().Select(r => (JObject)r.Value)
                .Where(r => (int)r["id"] == (int)group["ID"])
                .SelectMany(r => r["items"]).Cast<JObject>()
                .Where(i => (int)i["item_type"] == itemType && (int)i["rarity"] == rarity).ToList();
            if (catalog.Count == 0) throw RpcError.BadParams();
            int itemId = (int)Pick(catalog, i => (double)i["percent"])["item_id"];
            GiveReward(itemType, itemId, 1, now);
            var item = new JObject { ["item_type"] = itemType, ["item_id"] = itemId, ["num"] = 1, ["opt"] = new JObject(), ["unique_id"] = "", ["newer"] = 0 };
            if (itemType == 4)
            {
                var guardian = (JObject)state.Player["guardian"].Last;
                item["unique_id"] = guardian["unique_id"];
                item["opt"] = new JObject { ["level"] = guardian["level"] };
                item["newer"] = known.Add(itemId) ? 1 : 0;
            }
            return item;
        }

        private JObject Pick(List<JObject> rows, Func<JObject, double> weight)
        {
            double roll = gachaRandom.NextDouble() * rows.Sum(weight);
            foreach (var row in rows)
            {
                roll -= weight(row);
                if (roll < 0) return row;
            }
            return rows.Last();
        }
    }
}
