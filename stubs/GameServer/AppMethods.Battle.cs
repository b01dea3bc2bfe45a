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

        private readonly Random battleRandom = new Random();

        private void AddBattleMethods()
        {
            table["map/stagestart"] = StageStart;
            table["map/stageretire"] = StageRetire;
        }

        /// <summary>
        /// params: [stage_id, helper uid]. Spends the stage's stamina, counts a try, and builds the
        /// battle: the current deck's guardians and the helper's guardian, and one wave per
        /// Areawave entry, its enemy group drawn from the entry's Enemypattern by per.
        /// </summary>
        private JObject StageStart(RpcParams p)
        {
            int stageId = p.Int(0);
            string helperUid = p.Str(1);
            var stage = state.Row("Stagelist", stageId);
            var waves = state.Row("Areawave", stageId);
            if (stage == null || waves == null) throw RpcError.BadParams();
            var record = StageRecord(stage, false);
            if (record == null) throw RpcError.Game("rc_stage_closed");
            var helper = state.List("friend").FirstOrDefault(f => (string)f["friend_uid"] == helperUid);
            if (helperUid != null && helper == null) throw RpcError.BadParams();

            var ud = (JObject)state.Player["userdata"];
            var ap = (JObject)state.Userdata()["ap"];
            int stamina = (int)stage["use_stamina"];
            if ((int)ap["current"] < stamina) throw RpcError.Game("rc_ap_shortage");
            if ((int)ap["current"] >= (int)ap["maximum"]) state.Player["ap_stamp"] = state.Now;
            ud["ap"]["current"] = (int)ap["current"] - stamina;
            ud["last_stage_id"] = stageId;
            record["try_num"] = (int)record["try_num"] + 1;
            record["try_tm"] = state.Now;

            string uid = state.Uid;
            var guardians = new JArray();
            foreach (string unique in DeckGuardians(ud))
            {
                var gd = state.List("guardian").FirstOrDefault(g => (string)g["unique_id"] == unique);
                if (gd != null) guardians.Add(BattleGuardian(uid, (string)ud["name"], (JObject)gd));
            }
            if (helper != null)
                guardians.Add(BattleGuardian(uid, (string)helper["cache_userdata"]["name"], (JObject)helper["cache_userdata"]["gd"]));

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

            var battleinit = new JObject
            {
                ["stage_id"] = stageId,
                ["mmode"] = 0,
                ["cc"] = 0,
                ["guardian"] = guardians,
                ["guardian_order"] = new JArray { new JArray(uid) },
                ["waves_meta"] = meta,
                ["boss_hps"] = bossHps,
                ["clear_rewards"] = new JObject { [uid] = ClearRewards(stageId, record) },
            };
            state.Player["battle"] = new JObject { ["stage_id"] = stageId, ["battleinit"] = battleinit.DeepClone() };
            state.Player["battle_resume"] = new JObject { ["state"] = SingleResume };
            return new JObject { ["battleinit"] = battleinit, ["userdata"] = state.Userdata() };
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
