// Stand-in for the game server: the single battle's app methods (map/stagestart, map/stagefinish,
// map/singlecontinue, map/stageretire, map/stagerestart, map/singleresume). The battle itself runs
// in the client (BattleCorePP); the server builds its scenario from the stage tables and the
// player's party, keeps it as the player's open battle, and pays the rewards at its end.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        /// <summary>Areawave entry type of a boss wave (StageUtil.WAVE_TYPE_BOSS).</summary>
        private const int WaveTypeBoss = 3;

        /// <summary>battle_resume.state of an open single battle (EnumDefine.BattlePauseState.SINGLE_RESUME).</summary>
        private const int SingleResume = 1;

        /// <summary>matchSetting.playStyle of a single battle (Matching.PlayStyle.Style_Single).</summary>
        private const int SinglePlay = 1;

        private readonly Random battleRandom = new Random();

        private void AddBattleMethods()
        {
            table["map/stagestart"] = StageStart;
            table["map/stageretire"] = StageRetire;
            table["map/stagefinish"] = StageFinish;
            table["map/singlecontinue"] = SingleContinue;
            table["map/stagerestart"] = _ => new JObject { ["battleinit"] = OpenBattle()["battleinit"].DeepClone() };
            table["map/singleresume"] = _ => { OpenBattle(); return new JObject { ["battle_resume"] = state.Player["battle_resume"].DeepClone() }; };
        }

        /// <summary>
        /// params: [stage_id, helper uid]. Spends the stage's stamina, counts a try, keeps the match
        /// setting as a single battle of the stage (login hands it back for a resume), and builds the
        /// battle of the current deck's guardians and the helper's guardian (BattleInit).
        /// </summary>
        private JObject StageStart(RpcParams p)
        {
            int stageId = p.Int(0);
            string helperUid = p.Str(1);
            var stage = state.Row("Stagelist", stageId);
            var waves = state.Row("Areawave", stageId);
            if (stage == null || waves == null) throw RpcError.BadParams();
            // The tutorial's battle (TutorialController) names no helper but "*TUTORIAL": its stage is open to it, and
            // the server lends the first of the other players as its helper (the battle screen seats four guardians).
            // A stage that no clear opens (open_type empty, as the event boards' first stages) is open too.
            bool tutorial = helperUid == "*TUTORIAL";
            var record = StageRecord(stage, tutorial || !stage["open_type"].Any());
            if (record == null) throw RpcError.Game("rc_stage_closed");
            var helper = state.List("friend").Concat(state.List("others").Select(o => new JObject { ["friend_uid"] = o["uid"], ["cache_userdata"] = o["cache_userdata"] }))
                .FirstOrDefault(f => (string)f["friend_uid"] == (tutorial ? (string)state.List("others").First()["uid"] : helperUid));
            if (helperUid != null && helper == null && !tutorial) throw RpcError.BadParams();

            var ud = (JObject)state.Player["userdata"];
            var ap = (JObject)state.Userdata()["ap"];
            int stamina = (int)stage["use_stamina"];
            if ((int)ap["current"] < stamina) throw RpcError.Game("rc_ap_shortage");
            if ((int)ap["current"] >= (int)ap["maximum"]) state.Player["ap_stamp"] = state.Now;
            ud["ap"]["current"] = (int)ap["current"] - stamina;
            ud["last_stage_id"] = stageId;
            record["try_num"] = (int)record["try_num"] + 1;
            record["try_tm"] = state.Now;
            CountBattle(stage, "bt", "eb");

            string uid = state.Uid;
            var guardians = new JArray();
            foreach (string unique in DeckGuardians(ud))
            {
                var gd = state.List("guardian").FirstOrDefault(g => (string)g["unique_id"] == unique);
                if (gd != null) guardians.Add(BattleGuardian(uid, (string)ud["name"], (JObject)gd));
            }
            if (helper != null)
                guardians.Add(BattleGuardian(uid, (string)helper["cache_userdata"]["name"], (JObject)helper["cache_userdata"]["gd"]));

            var battleinit = BattleInit(stageId, waves, guardians, new JObject { [uid] = ClearRewards(stageId, record) });
            state.Player["battle"] = new JObject { ["stage_id"] = stageId, ["battleinit"] = battleinit.DeepClone() };
            state.Player["battle_resume"] = new JObject { ["state"] = SingleResume };
            state.Player["matchSetting"]["playStyle"] = SinglePlay;
            state.Player["matchSetting"]["stageId"] = stageId;
            return new JObject { ["battleinit"] = battleinit, ["userdata"] = state.Userdata() };
        }

        /// <summary>
        /// The battle of a stage for the guardians given: one wave per Areawave entry, its enemy
        /// group drawn from the entry's Enemypattern by per.
        /// </summary>
        private JObject BattleInit(int stageId, JObject waves, JArray guardians, JObject clearRewards)
        {
            var meta = new JArray();
            var bossHps = new JArray();
            int number = 0;
            foreach (var wv in waves["wv"])
            {
                number++;
                var pattern = state.Row("Enemypattern", (int)wv["b"]);
                var groupId = DrawGroup(pattern);
                var group = state.Row("Enemygroup", (int)groupId);
                var enemies = group["e"].Select(e => (int)e).ToArray();
                var ex = enemies.Select(e => (int?)state.Row("Enemy_guardian", e)?["get_exp"] ?? 0);
                bool boss = (int)wv["t"] == WaveTypeBoss;
                if (boss)
                    bossHps.Add(enemies.Select(e => (int)state.Row("Enemy_guardian", e)["maxhp"]).Max());
                meta.Add(new JObject
                {
                    ["cm"] = 0,
                    ["t"] = wv["t"],
                    ["_n"] = number,
                    ["sc"] = wv["sp"],
                    ["en"] = new JArray(enemies),
                    ["bn"] = boss ? bossHps.Count : 0,
                    ["el"] = group["el"].DeepClone(),
                    ["ex"] = new JArray(ex),
                    ["b"] = new JArray(enemies.Select(e => (int)state.Row("Enemy_guardian", e)["is_boss"])),
                    ["_g"] = groupId,
                    ["_p"] = wv["b"],
                    ["vn"] = number,
                    ["f"] = new JArray { new JArray(enemies.Select(_ => 1)) },
                    ["q"] = new JArray(enemies.Select(_ => 0)),
                });
            }

            return new JObject
            {
                ["stage_id"] = stageId,
                ["mmode"] = 0,
                ["cc"] = 0,
                ["guardian"] = guardians,
                ["guardian_order"] = new JArray { new JArray(state.Uid) },
                ["waves_meta"] = meta,
                ["boss_hps"] = bossHps,
                ["clear_rewards"] = clearRewards,
            };
        }

        /// <summary>
        /// Gives up the open battle (the stamina stays spent): nothing is left to resume. Also
        /// answers when no battle is open, as the client retires a resume it cannot read.
        /// </summary>
        private JObject StageRetire(RpcParams p)
        {
            state.Player.Remove("battle");
            state.Player["battle_resume"] = new JObject { ["state"] = 0 };
            return new JObject();
        }

        /// <summary>Coins a continue costs (ContinueWindowController offers it for 100).</summary>
        private const int ContinueCost = 100;

        private JObject OpenBattle() => state.Player["battle"] as JObject ?? throw RpcError.Game("rc_battle_not_open");

        /// <summary>
        /// A continue after a loss: 100 coins, free ones first; the open battle counts it (cc).
        /// </summary>
        private JObject SingleContinue(RpcParams p)
        {
            var battle = OpenBattle();
            var ud = (JObject)state.Player["userdata"];
            int free = (int)ud["coin_free"], paid = (int)ud["coin_paid"];
            if (free + paid < ContinueCost) throw RpcError.Game("rc_coin_shortage");
            int fromFree = Math.Min(free, ContinueCost);
            ud["coin_free"] = free - fromFree;
            ud["coin_paid"] = paid - (ContinueCost - fromFree);
            battle["battleinit"]["cc"] = (int)battle["battleinit"]["cc"] + 1;
            return new JObject { ["userdata"] = state.Userdata() };
        }

        /// <summary>
        /// params: [stage_id, rewardgetcode] of the open battle, won: code[0] = [exp, gold, no
        /// continue, speed clear, level checksum ^ stage id], code[1] the caught drops, code[2] the
        /// defeated enemies. Checks the code against the battle the server built, then pays: exp to
        /// the party's guardians and the player, the clear rewards the battle drew, the caught
        /// drops (the defeated enemies' drop rows in order; the caught gold to the free coins), and counts the clear on
        /// the map (opening the stages it opens) and in the received quests.
        /// </summary>
        private JObject StageFinish(RpcParams p)
        {
            int stageId = p.Int(0);
            var code = p[1] as JArray;
            var battle = OpenBattle();
            var init = (JObject)battle["battleinit"];
            if ((int)battle["stage_id"] != stageId || code == null || code.Count < 3 || !(code[0] is JArray head) || head.Count < 5)
                throw RpcError.BadParams();
            int exp = (int)head[0], gold = (int)head[1];
            bool noContinue = (int)head[2] == 1, speed = (int)head[3] == 1;
            var waves = init["waves_meta"].ToList();
            var defeated = (code[2] as JArray ?? new JArray()).Select(e => (int)e).ToList();
            var enemies = waves.SelectMany(w => w["en"].Select(e => (int)e)).ToList();
            var drops = DropRows(waves).ToList();
            int caught = (code[1] as JArray ?? new JArray()).Distinct().Count();
            if (((int)head[4] ^ stageId) != LevelChecksum(init["guardian"].Select(g => (int)g["_params"]["level"]))
                || exp > waves.Sum(w => w["ex"].Sum(e => (int)e)) || defeated.Any(e => !enemies.Contains(e))
                || gold > drops.Where(d => d.money).Sum(d => d.num) || caught > drops.Count(d => !d.money))
                throw RpcError.BadParams();

            var stage = state.Row("Stagelist", stageId);
            var record = StageRecord(stage, false);
            bool first = (int)record["clr_num"] == 0;
            long now = state.Now;
            record["clr_num"] = (int)record["clr_num"] + 1;
            record["clr_tm"] = now;
            CountBattle(stage, "ct", "ec", noContinue ? "nc" : null);
            if (speed) record["speed_num"] = (int)record["speed_num"] + 1;
            var changedMaps = new List<JObject> { MapOf(stage) };
            foreach (var opened in OpenedBy(stage))
            {
                StageRecord(opened, true);
                OpenTiles(stage, opened);
                if (!changedMaps.Contains(MapOf(opened))) changedMaps.Add(MapOf(opened));
            }
            var area = AreaOf(stage);
            area["tid_clear"] = new JArray(area["tid_clear"].Union(new JArray(TileOf(stage))));

            var rewards = (JObject)init["clear_rewards"][state.Uid];
            var result = new JObject { ["getgold"] = (int?)state.Row("Areainfo", stageId)?["gold"] ?? 0, ["dropgold"] = gold };
            state.Player["userdata"]["coin_free"] = (int)state.Player["userdata"]["coin_free"] + gold;
            var stones = new JArray();
            foreach (var (list, pays) in new[] { ("reward", true), ("first_reward", first), ("nc_reward", noContinue), ("sp_reward", speed), ("first_sp_reward", speed && first) })
            {
                var paid = new JArray();
                if (pays)
                    foreach (JArray row in rewards[list]?.SelectMany(r => r["x"]) ?? Enumerable.Empty<JToken>())
                        paid.Add(Grant((int)row[0], (int)row[1], (int)row[2], stones));
                result[list] = paid;
            }
            result["dropped"] = new JArray(drops.Where(d => !d.money).Take(caught).Select(d => Grant(d.type, d.id, d.num, stones)));
            result["guardian_get_exp"] = new JArray(GuardianExp(init, exp * GdexpMag(stage) / 100));
            result["gdexp_mag"] = GdexpMag(stage);
            result["player_get_exp"] = (int)stage["use_stamina"];
            result["userdata_changes"] = PlayerExp((int)stage["use_stamina"]);
            result["hst_reward"] = new JArray();
            result["luck_reward"] = new JArray();
            result["partners"] = new JArray();

            state.Player.Remove("battle");
            state.Player["battle_resume"] = new JObject { ["state"] = 0 };
            var progress = new JArray();
            return new JObject
            {
                ["quest_otukai_progress"] = progress,
                ["battlefinish"] = result,
                ["stage_result"] = new JObject { ["new_encount"] = new JArray(defeated.Distinct()) },
                ["map_change"] = new JArray(changedMaps.Select(m => m.DeepClone())),
                ["item_stone_change"] = stones,
                ["guardian_change"] = new JArray(state.List("guardian").Where(g => result["guardian_get_exp"].Any(x => (string)x["unique_id"] == (string)g["unique_id"]))),
                ["quest_receive_change"] = CountQuestClears(stageId, progress),
                ["userdata"] = state.Userdata(),
            };
        }

        /// <summary>The drop rows of each wave's enemies, wave by wave and slot by slot (by0 for slot 0 …).</summary>
        private IEnumerable<(int type, int id, int num, bool money)> DropRows(IEnumerable<JToken> waves)
        {
            foreach (var wave in waves)
            {
                var group = state.Row("Enemygroup", (int)wave["_g"]);
                for (int slot = 0; slot < wave["en"].Count(); slot++)
                    foreach (var row in group?["by" + slot] ?? new JArray())
                    {
                        int type = (int)row["type"], id = (int)row["itemid"], num = (int)row["num"];
                        bool money = type == 8 && (int?)state.Row("Item", id)?["method"] == 1;
                        yield return (type, id, money ? num * (int)state.Row("Item", id)["money_volume"] : num, money);
                    }
            }
        }

        /// <summary>The battle core's guardiandata_checksum: each level rotated left by its index, xor-ed.</summary>
        private static int LevelChecksum(IEnumerable<int> levels)
        {
            int sum = 0, i = 0;
            foreach (int level in levels)
            {
                int rop = i++ % 32;
                sum ^= (level << rop) | (level >> (32 - rop));
            }
            return sum;
        }

        private static int GdexpMag(JObject stage) => (int?)stage["gdexp"]?.FirstOrDefault()?["mag"] ?? 100;

        /// <summary>
        /// A reward into the player's state: type 1 a Normalitem (1 friend points, 2 coins), type 2
        /// magic stones; any other type goes to the present box.
        /// </summary>
        private JObject Grant(int type, int id, int num, JArray stones)
        {
            var ud = (JObject)state.Player["userdata"];
            if (type == 1 && id == 1) ud["friend_point"] = (int)ud["friend_point"] + num;
            else if (type == 1 && id == 2) ud["coin_free"] = (int)ud["coin_free"] + num;
            else if (type == 2)
            {
                var list = (JArray)(state.Player["item_stone"] ??= new JArray());
                var item = list.FirstOrDefault(s => (int)s["id"] == id) as JObject;
                if (item == null) list.Add(item = new JObject { ["id"] = id, ["num"] = 0 });
                item["num"] = (int)item["num"] + num;
                stones.Add(item.DeepClone());
            }
            else AddPresent(new JObject { ["item_type"] = type, ["item_id"] = id, ["item_num"] = num }, new JObject { ["id"] = -1, ["t"] = 0, ["opt"] = "" }, state.Now);
            return new JObject { ["item_t"] = type, ["item_id"] = id, ["item_num"] = num };
        }

        /// <summary>
        /// The exp to each of the player's own guardians in the battle (not the helper): its level
        /// is the last Player_guardian_growth level its exp reaches, up to its levelcap.
        /// </summary>
        private IEnumerable<JObject> GuardianExp(JObject init, int exp)
        {
            var owned = (JArray)state.Player["guardian"];
            foreach (var bg in init["guardian"])
            {
                var gd = owned.FirstOrDefault(g => (string)g["unique_id"] == (string)bg["_params"]["unique_id"]) as JObject;
                if (gd == null) continue;
                var sd = state.Row("Player_guardian", (int)gd["guardian_id"]);
                int growth = (int?)sd?["growth"] ?? 0, cap = (int?)sd?["levelcap"] ?? (int)gd["level"];
                int before = (int)gd["exp"], levelBefore = (int)gd["level"];
                int after = before + exp;
                int reached = state.Table("Player_guardian_growth").Properties().Select(r => r.Value)
                    .Where(r => (int)r["exp"][growth] <= after).Select(r => (int)r["ID"]).DefaultIfEmpty(1).Max();
                gd["exp"] = after;
                gd["level"] = Math.Min(cap, Math.Max(levelBefore, reached));
                yield return new JObject
                {
                    ["unique_id"] = gd["unique_id"], ["data_id"] = gd["guardian_id"], ["nameplate"] = gd["name"],
                    ["getexp"] = exp, ["exp_before"] = before, ["exp_after"] = after,
                    ["level_before"] = levelBefore, ["level_after"] = gd["level"], ["xexp_bonus"] = new JArray(),
                };
            }
        }

        /// <summary>
        /// The player's exp; the rank rises while Playerrank's next total_exp is reached and a row
        /// above the next one is there (the header reads the rank after the player's). Each new rank
        /// gives its ps_point and refills stamina to its stamina_max. Returns [before, after].
        /// </summary>
        private JArray PlayerExp(int gain)
        {
            var ud = (JObject)state.Player["userdata"];
            var before = new JObject { ["rank"] = ud["rank"], ["exp"] = ud["exp"] };
            int exp = (int)ud["exp"] + gain, rank = (int)ud["rank"];
            while (state.Row("Playerrank", rank + 2) != null && state.Row("Playerrank", rank + 1) is JObject next && (int)next["total_exp"] <= exp)
            {
                rank++;
                ud["skill_point"] = (int)ud["skill_point"] + (int)next["ps_point"];
                ud["ap"]["current"] = Math.Max((int)ud["ap"]["current"], (int)next["stamina_max"]);
            }
            ud["exp"] = exp;
            ud["rank"] = rank;
            return new JArray(before, new JObject { ["rank"] = rank, ["exp"] = exp });
        }

        /// <summary>The stages a clear of this one opens: Stagelist rows whose open_type 1 (stage cleared) names it.</summary>
        private IEnumerable<JObject> OpenedBy(JObject stage)
        {
            int id = (int)stage["ID"];
            return state.Table("Stagelist").Properties().Select(r => (JObject)r.Value)
                .Where(r => r["open_type"].Any(t => (int)t == 1) && r["open_id"].Any(o => (int)o == id) && StageRecord(r, false) == null)
                .ToList();
        }

        private JObject MapOf(JObject stage) => (JObject)state.Player["map"].First(m => (int)m["map_id"] == (int)stage["map_id"]);

        private JObject AreaOf(JObject stage) => (JObject)MapOf(stage)["area"].First(a => (int)a["id"] == (int)stage["area_id"]);

        /// <summary>The area's route objects (stageroute_js "a" + area id, its floors' objects in order).</summary>
        private List<JToken> RouteObjects(int areaId)
        {
            var json = (string)state.Table("stageroute_js")["a" + areaId];
            if (json == null) return new List<JToken>();
            return JObject.Parse(json)["layers"].SelectMany(l => l["objects"] ?? new JArray()).ToList();
        }

        private int TileOf(JObject stage) =>
            (int?)RouteObjects((int)stage["area_id"]).FirstOrDefault(o => (int)o["properties"]["value"] == (int)stage["ID"])?["properties"]["TileId"] ?? 0;

        /// <summary>Opens the new stage's tile and the road tiles between it and the cleared stage's; they are the area's new tiles.</summary>
        private void OpenTiles(JObject cleared, JObject opened)
        {
            var route = RouteObjects((int)opened["area_id"]);
            int from = route.FindIndex(o => (int)o["properties"]["value"] == (int)cleared["ID"]);
            int to = route.FindIndex(o => (int)o["properties"]["value"] == (int)opened["ID"]);
            var tiles = route.Where((o, i) => i == to || (from >= 0 && i > Math.Min(from, to) && i < Math.Max(from, to) && (int)o["properties"]["value"] == 0))
                .Select(o => (int)o["properties"]["TileId"]).ToList();
            var area = AreaOf(opened);
            area["tid_open"] = new JArray(area["tid_open"].Select(t => (int)t).Union(tiles));
            area["tid_new"] = new JArray(tiles);
        }

        /// <summary>
        /// Each received quest's open, uncleared errand of clear type 1 (stages cleared) naming this
        /// stage counts the clear; at its prog_goal it is cleared and the next errand opens. The
        /// quests changed are returned, each errand's count before and after goes to progress.
        /// </summary>
        private JArray CountQuestClears(int stageId, JArray progress)
        {
            var changed = new JArray();
            foreach (JObject quest in (JArray)state.Player["quest_receive"] ?? new JArray())
            {
                var errands = quest["otukai"].ToList();
                bool hit = false;
                for (int i = 0; i < errands.Count; i++)
                {
                    var e = errands[i];
                    var sd = state.Row("Otukailist", (int)e["id"]);
                    if (sd == null || (int)e["is_open"] != 1 || (int)e["is_clear"] == 1 || (int)sd["clear_type"] != 1 || !sd["clear_id"].Any(c => (int)c == stageId))
                        continue;
                    e["cnt"] = (int)e["cnt"] + 1;
                    progress.Add(new JObject { ["qid"] = quest["quest_id"], ["oid"] = e["id"], ["bef"] = (int)e["cnt"] - 1, ["aft"] = e["cnt"] });
                    hit = true;
                    if ((int)e["cnt"] < (int)sd["prog_goal"]) continue;
                    e["is_clear"] = 1;
                    if (i + 1 < errands.Count) errands[i + 1]["is_open"] = 1;
                }
                if (hit) changed.Add(quest.DeepClone());
            }
            return changed;
        }

        /// <summary>The unique ids of the current deck: formation[0] is its index, then 3 ids a deck, and formation_4 each deck's fourth.</summary>
        private static IEnumerable<string> DeckGuardians(JObject ud)
        {
            var formation = ud["formation"].Select(f => (string)f).ToArray();
            int deck = int.Parse(formation[0]);
            var ids = formation.Skip(1 + 3 * deck).Take(3).ToList();
            var fourth = ud["formation_4"]?.Select(f => (string)f).ElementAtOrDefault(deck);
            ids.Add(fourth);
            return ids.Where(id => !string.IsNullOrEmpty(id));
        }

        private static JObject BattleGuardian(string uid, string ownerName, JObject gd)
        {
            var param = (JObject)gd.DeepClone();
            param["uid"] = uid;
            param["exp"] = param["exp"] ?? 0;
            return new JObject { ["uid"] = uid, ["oname"] = ownerName, ["_params"] = param, ["g_ability"] = null };
        }

        /// <summary>One of the pattern's enemy groups, drawn by per (in 100 over the rows).</summary>
        private long DrawGroup(JObject pattern)
        {
            var rows = pattern["wave"].Where(w => (int)w["per"] > 0).ToList();
            int roll = battleRandom.Next(rows.Sum(w => (int)w["per"]));
            foreach (var w in rows)
            {
                roll -= (int)w["per"];
                if (roll < 0) return (long)w["grp"];
            }
            return (long)rows.Last()["grp"];
        }

        /// <summary>
        /// The stage's reward lists from its Areainfo, each one entry {z: its kind
        /// (CONSTPARAM.ENUM_battlerewardtype), x: the [type, id, num] rows that won their per roll};
        /// the first-clear lists only until the stage's first clear.
        /// </summary>
        private JObject ClearRewards(int stageId, JObject record)
        {
            var area = state.Row("Areainfo", stageId);
            var rewards = new JObject();
            string[] lists = { "reward", "first_reward", "hst_reward", "nc_reward", "first_sp_reward", "sp_reward", "luck_reward", "luckb_reward" };
            for (int kind = 1; kind <= lists.Length; kind++)
            {
                string list = lists[kind - 1];
                if (list.StartsWith("first") && (int)record["clr_num"] > 0) continue;
                var rows = (area?[list] as JArray ?? new JArray()).Where(r => battleRandom.Next(100) < (int)r["per"]);
                rewards[list] = new JArray(new JObject { ["z"] = kind, ["x"] = new JArray(rows.Select(r => new JArray(r["type"], r["item"], r["num"]))) });
            }
            return rewards;
        }

        /// <summary>
        /// The player's record of the stage in the map list, or null when the stage is not open to
        /// the player. create adds the record (and its map and area) for a stage just opened.
        /// </summary>
        private JObject StageRecord(JObject stage, bool create)
        {
            var maps = (JArray)(state.Player["map"] ??= new JArray());
            int mapId = (int)stage["map_id"], areaId = (int)stage["area_id"], stageId = (int)stage["ID"];
            var map = maps.FirstOrDefault(m => (int)m["map_id"] == mapId) as JObject;
            if (map == null && !create) return null;
            if (map == null) maps.Add(map = new JObject { ["map_id"] = mapId, ["start_stamp"] = state.Now, ["clear_stamp"] = 0, ["treasure"] = new JArray(), ["area"] = new JArray() });
            var area = map["area"].FirstOrDefault(a => (int)a["id"] == areaId) as JObject;
            if (area == null && !create) return null;
            if (area == null) ((JArray)map["area"]).Add(area = new JObject { ["id"] = areaId, ["tid_clear"] = new JArray(), ["tid_open"] = new JArray(), ["tid_new"] = new JArray(), ["stage"] = new JArray() });
            var record = area["stage"].FirstOrDefault(s => (int)s["id"] == stageId) as JObject;
            if (record == null && create)
                ((JArray)area["stage"]).Add(record = new JObject { ["id"] = stageId, ["try_num"] = 0, ["clr_num"] = 0, ["speed_num"] = 0, ["try_tm"] = 0, ["clr_tm"] = 0 });
            return record;
        }
    }
}
