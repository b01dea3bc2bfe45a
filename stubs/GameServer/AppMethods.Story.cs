// Stand-in for the game server: the story job's methods (quest/destruct, map/setviewmap,
// map/treasurestart, map/stageroutetreasure) and the quest progress quest/advfinish makes. Each
// reply is computed from the map, quest and treasure tables and the player's progress.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private void AddStoryMethods()
        {
            table["quest/destruct"] = QuestDestruct;
            table["map/setviewmap"] = SetViewMap;
            table["map/treasurestart"] = TreasureStart;
            table["map/stageroutetreasure"] = StageRouteTreasure;
        }

        private JArray QuestReceive() => (JArray)(state.Player["quest_receive"] ??= new JArray());

        /// <summary>params: [quest_id]. Gives up a received quest; one not received is rc_param_error.</summary>
        private JObject QuestDestruct(RpcParams p)
        {
            int questId = p.Int(0);
            var order = QuestReceive().FirstOrDefault(q => (int)q["quest_id"] == questId) ?? throw RpcError.BadParams();
            order.Remove();
            return new JObject { ["quest_receive_delete"] = new JArray(questId), ["userdata"] = state.Userdata() };
        }

        /// <summary>
        /// The story scene's end for a received quest: the open errand of the quest whose scene it is
        /// and whose clear is the scene itself (clear_type 6) is cleared and the next one opened; the
        /// errand that clears the quest (quest_clear 1), or the last, completes it.
        /// </summary>
        private JObject AdvFinishProgress(int scenarioId, int questId)
        {
            var result = new JObject { ["userdata"] = state.Userdata() };
            if (questId == 0) return result;
            var order = QuestReceive().Cast<JObject>().FirstOrDefault(q => (int)q["quest_id"] == questId) ?? throw RpcError.BadParams();
            var errands = ((JArray)order["otukai"]).Cast<JObject>().ToList();
            int at = errands.FindIndex(o => (int)o["is_open"] == 1 && (int)o["is_clear"] == 0);
            var sd = at < 0 ? null : state.Row("Otukailist", (int)errands[at]["id"]);
            if (sd == null || (int)sd["adv_id"] != scenarioId || (int)sd["clear_type"] != 6) return result;
            errands[at]["is_clear"] = 1;
            errands[at]["cnt"] = sd["prog_goal"];
            if ((int)sd["quest_clear"] == 1 || at == errands.Count - 1)
            {
                order.Remove();
                result["quest_receive_delete"] = new JArray(questId);
                CompleteQuest(questId, errands, result);
            }
            else
            {
                errands[at + 1]["is_open"] = 1;
                result["quest_receive_change"] = new JArray(order.DeepClone());
            }
            result["userdata"] = state.Userdata();
            return result;
        }

        /// <summary>
        /// A quest's first clear gives first_reward and first_player_exp, a later one second_reward
        /// and second_player_exp; the rank rises as a battle's exp raises it (PlayerExp), and
        /// userdata_changes holds the rank and exp before and after.
        /// </summary>
        private void CompleteQuest(int questId, List<JObject> errands, JObject result)
        {
            var quest = state.Row("Questlist", questId);
            var clear = (JObject)state.Player["quest_clear"];
            var cleared = (JArray)clear["clear"];
            bool first = !cleared.Any(c => (int)c == questId);
            if (first) cleared.Add(questId);
            var otukai = (JArray)clear["otukai"];
            foreach (var e in errands.Where(e => !otukai.Any(o => (int)o == (int)e["id"]))) otukai.Add(e["id"]);
            clear["current_id"] = questId;
            var ud = (JObject)state.Player["userdata"];
            var rewards = new JArray();
            long now = state.Now;
            foreach (var r in (JArray)quest[first ? "first_reward" : "second_reward"])
            {
                GiveReward((int)r["type"], (int)r["id"], (int)r["value"], now);
                rewards.Add(new JObject { ["big"] = 0, ["type"] = r["type"], ["id"] = r["id"], ["num"] = r["value"] });
            }
            result["userdata_changes"] = PlayerExp((int)quest[first ? "first_player_exp" : "second_player_exp"]);
            ud["counter"]["map"]["qc"] = (int)ud["counter"]["map"]["qc"] + 1;
            result["quest_clear"] = clear.DeepClone();
            result["reward"] = rewards;
        }

        /// <summary>
        /// Is the map open by its open conditions (all must hold): 1 quest open_id cleared, 2 stage
        /// open_id (or open_id2) of the map cleared, 3 rank at least open_id, 4 errand open_id (or
        /// open_id2) cleared in a received quest, or open_id among the cleared quests' errands.
        /// </summary>
        private bool MapOpen(JObject map)
        {
            var types = ((JArray)map["open_type"]).Select(t => (int)t).ToArray();
            for (int i = 0; i < types.Length; i++)
            {
                int id = (int)map["open_id"][i];
                bool open = types[i] switch
                {
                    1 => ((JArray)state.Player["quest_clear"]["clear"]).Any(c => (int)c == id),
                    2 => PlayerMap((int)map["ID"])?["area"].SelectMany(a => a["stage"]).Any(s => ((int)s["id"] == id || (int)s["id"] == (int?)map["open_id2"]?[i]) && (int)s["clr_num"] > 0) == true,
                    3 => (int)state.Player["userdata"]["rank"] >= id,
                    4 => QuestReceive().SelectMany(q => q["otukai"]).Any(o => (int)o["is_clear"] == 1 && ((int)o["id"] == id || (int)o["id"] == (int?)map["open_id2"]?[i]))
                        || ((JArray)state.Player["quest_clear"]["otukai"]).Any(o => (int)o == id),
                    _ => true,
                };
                if (!open) return false;
            }
            return true;
        }

        private JObject PlayerMap(int mapId) => ((JArray)state.Player["map"]).Cast<JObject>().FirstOrDefault(m => (int)m["map_id"] == mapId);

        /// <summary>
        /// params: [the ids of the maps seen, comma-separated]. Each must be a map that is open; the
        /// list becomes userdata.view_map, and a map seen for the first time gets its progress record.
        /// </summary>
        private JObject SetViewMap(RpcParams p)
        {
            string ids = p.Str(0) ?? throw RpcError.BadParams();
            foreach (string id in ids.Split(','))
            {
                var map = int.TryParse(id, out int mapId) ? state.Row("Maplist", mapId) : null;
                if (map == null || !MapOpen(map)) throw RpcError.BadParams();
                if (PlayerMap(mapId) == null)
                    ((JArray)state.Player["map"]).Add(new JObject
                    {
                        ["map_id"] = mapId, ["start_stamp"] = state.Now, ["clear_stamp"] = 0, ["treasure"] = new JArray(), ["area"] = new JArray(),
                    });
            }
            state.Player["userdata"]["view_map"] = ids;
            state.Player["userdata"]["counter"]["map"]["ls"] = int.Parse(ids.Split(',').Last());
            return new JObject { ["userdata"] = state.Userdata(), ["map"] = state.List("map") };
        }

        /// <summary>
        /// params: [treasure id]. Opens a map treasure of an open map: it needs player skill 6 (step 1),
        /// costs exec_num stamina, may not be past its play_limit or before its spawn time; one reward is
        /// drawn by the reward_denominator weights (big_hit marks a big one); the treasure's next spawn
        /// is now + cool_time seconds.
        /// </summary>
        private JObject TreasureStart(RpcParams p)
        {
            int id = p.Int(0);
            var row = state.Row("Treasurelist", id) ?? throw RpcError.BadParams();
            var map = PlayerMap((int)row["map_id"]) ?? throw RpcError.BadParams();
            bool learned = ((JArray)state.Player["playerskill"]["step"]).Any(s => (int)s["sid"] == 6 && (int)s["step"] >= 1);
            var ud = state.Userdata();
            if (!learned || (int)ud["ap"]["current"] < (int)row["exec_num"]) throw RpcError.BadParams();
            var treasures = (JArray)(map["treasure"] ??= new JArray());
            var mine = treasures.Cast<JObject>().FirstOrDefault(t => (int)t["id"] == id);
            long now = state.Now;
            if (mine == null) treasures.Add(mine = new JObject { ["id"] = id, ["try_num"] = 0, ["spawn"] = 0 });
            int limit = (int)row["play_limit"];
            if ((limit > 0 && (int)mine["try_num"] >= limit) || (long)mine["spawn"] > now) throw RpcError.BadParams();

            var weights = ((JArray)row["reward_denominator"]).Select(w => (int)w).ToArray();
            int pick = weights.Length - 1;
            for (int roll = Random.Shared.Next(weights.Sum()), i = 0; i < weights.Length; roll -= weights[i++])
                if (roll < weights[i]) { pick = i; break; }
            int type = (int)row["reward_type"][pick], rid = (int)row["reward_id"][pick], num = (int)row["reward_value"][pick];
            GiveReward(type, rid, num, now);
            var u = (JObject)state.Player["userdata"];
            u["ap"]["current"] = (int)ud["ap"]["current"] - (int)row["exec_num"];
            u["counter"]["map"]["tr"] = (int)u["counter"]["map"]["tr"] + 1;
            mine["try_num"] = (int)mine["try_num"] + 1;
            mine["spawn"] = now + (int)row["cool_time"];
            return new JObject
            {
                ["userdata"] = state.Userdata(), ["map_change"] = new JArray(map.DeepClone()),
                ["reward"] = new JArray(new JObject { ["big"] = (int?)row["big_hit"]?[pick] ?? 0, ["type"] = type, ["id"] = rid, ["num"] = num }),
                ["item_stone_change"] = state.List("item_stone"), ["item_ticket_change"] = state.List("item_ticket"),
                ["item_guardian_change"] = state.List("item_guardian"),
            };
        }

        /// <summary>
        /// params: [treasure id]. Opens the treasure tile of a stage route (a tile of the tileset's
        /// treasure kind, gid 4, whose value is the id): the tile must be open in the player's area and
        /// not yet taken; each of the Treasurestageroute row's rewards is given and the tile is cleared.
        /// </summary>
        private JObject StageRouteTreasure(RpcParams p)
        {
            int id = p.Int(0);
            var row = state.Row("Treasurestageroute", id) ?? throw RpcError.BadParams();
            JObject area = null;
            int tile = 0;
            foreach (var route in state.Table("stageroute_js").Properties().Where(r => r.Name.StartsWith("a")))
            {
                var obj = JObject.Parse((string)route.Value)["layers"].SelectMany(l => l["objects"])
                    .FirstOrDefault(o => (int)o["gid"] == 4 && (int?)o["properties"]["value"] == id);
                if (obj == null) continue;
                int areaId = int.Parse(route.Name.Substring(1));
                area = (JObject)PlayerMap((int)row["map_id"])?["area"].FirstOrDefault(a => (int)a["id"] == areaId);
                tile = (int)obj["properties"]["TileId"];
                break;
            }
            if (area == null || !area["tid_open"].Any(t => (int)t == tile) || area["tid_clear"].Any(t => (int)t == tile))
                throw RpcError.BadParams();
            long now = state.Now;
            var rewards = new JArray();
            foreach (var r in (JArray)row["reward"])
            {
                GiveReward((int)r["type"], (int)r["id"], (int)r["value"], now);
                rewards.Add(new JObject { ["big"] = 0, ["type"] = r["type"], ["id"] = r["id"], ["num"] = r["value"] });
            }
            ((JArray)area["tid_clear"]).Add(tile);
            return new JObject
            {
                ["userdata"] = state.Userdata(), ["map_change"] = new JArray(PlayerMap((int)row["map_id"]).DeepClone()),
                ["reward"] = rewards, ["item_stone_change"] = state.List("item_stone"), ["gear_change"] = state.List("gear"),
            };
        }
    }
}
