// Stand-in for the game server: the guardian job's app methods (the detail screen's lock and
// favourite flags, parties, sale, rename, magic stones, evolution, reincarnation, personality and
// materialization). Each checks the call against the player's guardians, items and the tables,
// changes the player's state and answers what changed.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuardianMethods
    {
        /// <summary>Orbs one materialization takes (the check screen shows "n / 10").</summary>
        const int OrbsPerGuardian = 10;

        /// <summary>The highest reincarnation count.</summary>
        const int MaxReincarnation = 6;

        /// <summary>Guardian members a magic stone of effect_type 1..6 raises, with the table column that caps it.</summary>
        static readonly Dictionary<int, (string boost, string cap)> StoneBoost = new Dictionary<int, (string, string)>
        {
            [1] = ("boost_hp", "maxhp_mgs"), [2] = ("boost_atk", "maxatk_mgs"), [3] = ("boost_def", "maxdef_mgs"),
            [4] = ("boost_int", "maxmagatk_mgs"), [5] = ("boost_mgr", "maxmagdef_mgs"), [6] = ("boost_luck", "maxluck_mgs"),
        };

        public static void Register(GameState state, IDictionary<string, Func<RpcParams, JObject>> table)
        {
            table["guardian/lockflg"] = p => SetFlag(state, p, "lock_flg");
            table["guardian/selectionflg"] = p => SetFlag(state, p, "selection_flg");
            table["guardian/setformation4"] = p => SetFormation(state, p);
            table["guardian/sale"] = p => Sale(state, p);
            table["guardian/setname"] = p => SetName(state, p);
            table["guardian/usestone"] = p => UseStone(state, p);
            table["guardian/upgrade"] = p => Upgrade(state, p);
            table["guardian/reincarnation"] = p => Reincarnation(state, p);
            table["guardian/personal"] = p => Personal(state, p);
            table["guardian/realization"] = p => Realization(state, p);
        }

        /// <summary>params: [unique_id, flag 0/1]. An unknown guardian or a flag other than 0/1 is a bad call.</summary>
        static JObject SetFlag(GameState state, RpcParams p, string field)
        {
            string uniqueId = p.Str(0);
            int flag = p.Int(1);
            if (flag != 0 && flag != 1) throw RpcError.BadParams();
            var guardian = Mine(state, uniqueId);
            guardian[field] = flag;
            return Changed(guardian);
        }

        /// <summary>
        /// params: [current party, then four unique ids (or "") for each of the player's decks]. The
        /// decks are kept as userdata.formation (the current party, then three ids a deck) and
        /// formation_4 (each deck's fourth). Every id must be the player's own and at most once a deck.
        /// </summary>
        static JObject SetFormation(GameState state, RpcParams p)
        {
            var ud = (JObject)state.Player["userdata"];
            var fourth = (JArray)ud["formation_4"];
            int decks = fourth.Count;
            int party = p.Int(0);
            if (p.Count != 1 + 4 * decks || party < 0 || party >= decks) throw RpcError.BadParams();
            var ids = p.Strings().Skip(1).Select(s => s ?? "").ToList();
            for (int d = 0; d < decks; d++)
            {
                var deck = ids.Skip(d * 4).Take(4).Where(s => s != "").ToList();
                if (deck.Distinct().Count() != deck.Count) throw RpcError.BadParams();
                foreach (string id in deck) Mine(state, id);
            }
            var formation = new JArray(party.ToString());
            for (int d = 0; d < decks; d++)
            {
                for (int c = 0; c < 3; c++) formation.Add(ids[d * 4 + c]);
                fourth[d] = ids[d * 4 + 3];
            }
            ud["formation"] = formation;
            return new JObject { ["userdata"] = state.Userdata() };
        }

        /// <summary>
        /// params: the unique ids to sell. Locked, favourite and party guardians are kept (the call is
        /// refused). Each sold guardian pays the stones of the Magicstoneexchange row of its rarity
        /// (stone_num[i] stones of Magicstone i+1); its gear is taken off.
        /// </summary>
        static JObject Sale(GameState state, RpcParams p)
        {
            var ids = p.Strings().ToList();
            if (ids.Count == 0 || ids.Distinct().Count() != ids.Count) throw RpcError.BadParams();
            var sold = ids.Select(id => Mine(state, id)).ToList();
            var party = Formation(state);
            if (sold.Any(g => (int)g["lock_flg"] == 1 || (int)g["selection_flg"] == 1 || party.Contains((string)g["unique_id"])))
                throw RpcError.BadParams();
            var gained = new Dictionary<int, int>();
            foreach (var g in sold)
            {
                var rarity = (int)Species(state, (int)g["guardian_id"])["rarity"];
                var stones = state.Row("Magicstoneexchange", rarity)?["stone_num"] ?? new JArray();
                foreach (var (num, i) in stones.Select((n, i) => ((int)n, i)).Where(s => s.Item1 > 0))
                    gained[i + 1] = gained.GetValueOrDefault(i + 1) + num;
                ((JArray)state.Player["guardian"]).Remove(g);
            }
            var stoneChange = new JArray(gained.Select(s => AddCount(state, "item_stone", s.Key, s.Value)));
            return new JObject
            {
                ["item_stone_change"] = stoneChange,
                ["gear_change"] = TakeOffGear(state, ids),
                ["guardian_delete"] = new JArray(ids),
                ["exchange"] = new JObject { ["item_stone_add"] = new JArray(gained.Select(s => new JObject { ["id"] = s.Key, ["num"] = s.Value })) },
            };
        }

        /// <summary>params: [unique_id, name]. An empty name is refused.</summary>
        static JObject SetName(GameState state, RpcParams p)
        {
            var guardian = Mine(state, p.Str(0));
            string name = p.Str(1);
            if (string.IsNullOrWhiteSpace(name)) throw RpcError.BadParams();
            guardian["name"] = name;
            return Changed(guardian);
        }

        /// <summary>
        /// params: [unique_id, stone id, count]. An experience stone (effect_type 7) adds
        /// effect_point × count experience up to the level cap's; the others raise their boost by as
        /// much, which may not pass the species' *_mgs limit times the magic-stone skill's rating.
        /// Only a boost is answered in guardian_change.
        /// </summary>
        static JObject UseStone(GameState state, RpcParams p)
        {
            var guardian = Mine(state, p.Str(0));
            int stoneId = p.Int(1), num = p.Int(2);
            var stone = state.Row("Magicstone", stoneId) ?? throw RpcError.BadParams();
            if (num < 1 || Count(state, "item_stone", stoneId) < num) throw RpcError.BadParams();
            var species = Species(state, (int)guardian["guardian_id"]);
            int amount = (int)stone["effect_point"] * num;
            int type = (int)stone["effect_type"];
            if (StoneBoost.TryGetValue(type, out var member))
            {
                int boost = (int)guardian[member.boost] + amount;
                if (boost > (int)((int)species[member.cap] * StoneRating(state))) throw RpcError.BadParams();
                guardian[member.boost] = boost;
            }
            else
            {
                int levelCap = (int)species["levelcap"];
                int capExp = GrowthExp(state, levelCap, (int)species["growth"]);
                if ((int)guardian["level"] >= levelCap) throw RpcError.BadParams();
                int exp = Math.Min(capExp, (int)guardian["exp"] + amount);
                guardian["exp"] = exp;
                guardian["level"] = Level(state, exp, (int)species["growth"], levelCap);
            }
            var result = new JObject { ["item_stone_change"] = new JArray(AddCount(state, "item_stone", stoneId, -num)) };
            // The client adds an experience stone's experience to its copy itself (the item
            // screen's level-up effect), so only a boost comes back as a change.
            if (StoneBoost.ContainsKey(type)) result["guardian_change"] = new JArray(guardian.DeepClone());
            return result;
        }

        /// <summary>
        /// params: [unique_id]. Evolves the guardian into its species' evo_id, taking evo_material[i]
        /// orbs evo_material_value[i] times each; a species without evolution or missing orbs is refused.
        /// </summary>
        static JObject Upgrade(GameState state, RpcParams p)
        {
            var guardian = Mine(state, p.Str(0));
            var species = Species(state, (int)guardian["guardian_id"]);
            int evoId = (int)species["evo_id"];
            var evolved = evoId == 0 ? null : state.Row("Player_guardian", evoId);
            if (evolved == null) throw RpcError.BadParams();
            var materials = species["evo_material"].Select(t => (int)t)
                .Zip(species["evo_material_value"].Select(t => (int)t), (id, num) => (id, num)).Where(m => m.id != 0).ToList();
            if (materials.Any(m => Count(state, "item_guardian", m.id) < m.num)) throw RpcError.BadParams();
            var orbChange = new JArray(materials.Select(m => AddCount(state, "item_guardian", m.id, -m.num)));
            if ((string)guardian["name"] == (string)species["name"]) guardian["name"] = evolved["name"];
            guardian["guardian_id"] = evoId;
            state.Count("gd.ug");
            Book(state, evolved);
            return new JObject { ["guardian_change"] = new JArray(guardian.DeepClone()), ["item_guardian_change"] = orbChange };
        }

        /// <summary>
        /// params: [base unique_id, material unique_id, personal_id]. The material (another guardian of
        /// the same origin, not in a party) is used up: the base's reincarnation count becomes
        /// base + material + 1 (at most 6) and it keeps the personality given. A base already at 6 is refused. The material's gear is taken off.
        /// </summary>
        static JObject Reincarnation(GameState state, RpcParams p)
        {
            var baseGd = Mine(state, p.Str(0));
            string materialId = p.Str(1);
            var material = Mine(state, materialId);
            int personalId = p.Int(2);
            if (baseGd == material || Formation(state).Contains(materialId) || (int)baseGd["reincarnation"] >= MaxReincarnation
                || (int)Species(state, (int)baseGd["guardian_id"])["origin_id"] != (int)Species(state, (int)material["guardian_id"])["origin_id"]
                || state.Row("Personalitybonus", personalId) == null)
                throw RpcError.BadParams();
            baseGd["reincarnation"] = Math.Min(MaxReincarnation, (int)baseGd["reincarnation"] + (int)material["reincarnation"] + 1);
            baseGd["personal_id"] = personalId;
            baseGd["reborn_stamp"] = state.Now;
            state.Count("gd.rn");
            ((JArray)state.Player["guardian"]).Remove(material);
            return new JObject
            {
                ["guardian_change"] = new JArray(baseGd.DeepClone()),
                ["gear_change"] = TakeOffGear(state, new[] { materialId }),
                ["guardian_delete"] = new JArray(materialId),
            };
        }

        /// <summary>
        /// params: [unique_id, personal_id]. A personality whose reincarnation needs more rebirths
        /// than the guardian has is refused.
        /// </summary>
        static JObject Personal(GameState state, RpcParams p)
        {
            var guardian = Mine(state, p.Str(0));
            var bonus = state.Row("Personalitybonus", p.Int(1)) ?? throw RpcError.BadParams();
            if ((int)bonus["reincarnation"] > (int)guardian["reincarnation"]) throw RpcError.BadParams();
            guardian["personal_id"] = bonus["ID"];
            guardian["personal_cnt"] = (int)guardian["personal_cnt"] + 1;
            return Changed(guardian);
        }

        /// <summary>
        /// params: [guardian_id]. Ten orbs of that guardian (the Playerguardian_orb row naming it)
        /// become a new guardian; fewer orbs, or a box already full (Playerrank gd_max +
        /// ext_guardian), are refused.
        /// </summary>
        static JObject Realization(GameState state, RpcParams p)
        {
            int guardianId = p.Int(0);
            var orb = state.Table("Playerguardian_orb").Properties().Select(r => (JObject)r.Value)
                .FirstOrDefault(r => (int)r["guardian_id"] == guardianId) ?? throw RpcError.BadParams();
            int orbId = (int)orb["ID"];
            var ud = (JObject)state.Player["userdata"];
            int boxMax = (int)state.Row("Playerrank", (int)ud["rank"])["gd_max"] + (int)ud["ext_guardian"];
            if (Count(state, "item_guardian", orbId) < OrbsPerGuardian || state.Player["guardian"].Count() >= boxMax)
                throw RpcError.BadParams();
            var orbChange = AddCount(state, "item_guardian", orbId, -OrbsPerGuardian);
            var guardian = NewGuardian(state, guardianId, state.Now);
            ((JArray)state.Player["guardian"]).Add(guardian);
            state.Count("gd.rz");
            return new JObject { ["guardian_change"] = new JArray(guardian.DeepClone()), ["item_guardian_change"] = new JArray(orbChange) };
        }

        /// <summary>A new level-1 guardian of the Player_guardian row, owned by the player; its species enters the picture book.</summary>
        public static JObject NewGuardian(GameState state, int guardianId, long now)
        {
            var row = state.Row("Player_guardian", guardianId) ?? throw RpcError.Game("rc_param_error");
            Book(state, row);
            return new JObject
            {
                ["uid"] = state.Uid, ["unique_id"] = state.NewId("gd"), ["guardian_id"] = guardianId,
                ["name"] = row["name"], ["level"] = 1, ["exp"] = 0, ["reincarnation"] = 0,
                ["luck"] = row["minluck"] ?? 0,
                ["boost_hp"] = 0, ["boost_atk"] = 0, ["boost_def"] = 0, ["boost_int"] = 0, ["boost_mgr"] = 0, ["boost_luck"] = 0,
                ["selection_flg"] = 0, ["lock_flg"] = 0, ["personal_id"] = 1, ["personal_cnt"] = 0,
                ["gears"] = new JArray(), ["born_stamp"] = now, ["reborn_stamp"] = 0,
            };
        }

        /// <summary>
        /// The species (by its dictionary_id) is met and had in the player's picture book; the book
        /// count (counter gd.dt) is the entries the book holds.
        /// </summary>
        static void Book(GameState state, JObject species)
        {
            var book = state.Player["dictionary"];
            foreach (var list in new[] { (JArray)book["encount"], (JArray)book["have"] })
                if (!list.Any(b => (int)b == (int)species["dictionary_id"])) list.Add(species["dictionary_id"]);
            state.Player["userdata"]["counter"]["gd"]["dt"] = book["encount"].Concat(book["have"]).Select(b => (int)b).Distinct().Count();
        }

        /// <summary>One of the player's own guardians; any other id is a bad call.</summary>
        static JObject Mine(GameState state, string uniqueId) =>
            ((JArray)state.Player["guardian"]).OfType<JObject>().FirstOrDefault(g => (string)g["unique_id"] == uniqueId)
            ?? throw RpcError.BadParams();

        static JObject Species(GameState state, int guardianId) =>
            state.Row("Player_guardian", guardianId) ?? throw RpcError.BadParams();

        static JObject Changed(JObject guardian) => new JObject { ["guardian_change"] = new JArray(guardian.DeepClone()) };

        /// <summary>Every unique id set in one of the player's decks.</summary>
        static HashSet<string> Formation(GameState state)
        {
            var ud = state.Player["userdata"];
            return new HashSet<string>(ud["formation"].Skip(1).Concat(ud["formation_4"]).Select(t => (string)t).Where(s => !string.IsNullOrEmpty(s)));
        }

        static int Count(GameState state, string list, int id) =>
            (int?)((JArray)state.Player[list] ?? new JArray()).FirstOrDefault(i => (int)i["id"] == id)?["num"] ?? 0;

        /// <summary>Adds num (may be negative) to an item count of the player and answers the row as it now stands.</summary>
        static JObject AddCount(GameState state, string list, int id, int num)
        {
            var items = (JArray)(state.Player[list] ??= new JArray());
            var row = items.OfType<JObject>().FirstOrDefault(i => (int)i["id"] == id);
            if (row == null) items.Add(row = new JObject { ["id"] = id, ["num"] = 0 });
            row["num"] = (int)row["num"] + num;
            return (JObject)row.DeepClone();
        }

        /// <summary>Takes the gear worn by these guardians off; answers the changed gear.</summary>
        static JArray TakeOffGear(GameState state, IEnumerable<string> guardianIds)
        {
            var ids = new HashSet<string>(guardianIds);
            var changed = new JArray();
            foreach (var gear in ((JArray)state.Player["gear"] ?? new JArray()).OfType<JObject>().Where(g => ids.Contains((string)g["gd_uid"])))
            {
                gear["gd_uid"] = "";
                changed.Add(gear.DeepClone());
            }
            return changed;
        }

        /// <summary>The magic-stone rating: the Playerskill series-3 skill_value[0] of each step learned, in hundredths.</summary>
        static float StoneRating(GameState state)
        {
            var learned = state.Player["playerskill"]?["step"]?.FirstOrDefault(s => (int)s["sid"] == 3);
            if (learned == null) return 0f;
            return state.Table("Playerskill").Properties().Select(r => r.Value)
                .Where(r => (int)r["series_id"] == 3 && (int)r["step"] <= (int)learned["step"])
                .Sum(r => (int)r["skill_value"][0]) / 100f;
        }

        /// <summary>Total experience to reach a level (Player_guardian_growth, column = growth type).</summary>
        static int GrowthExp(GameState state, int level, int growth) =>
            (int?)state.Row("Player_guardian_growth", level)?["exp"]?[growth] ?? throw RpcError.BadParams();

        /// <summary>The highest level whose total experience the guardian has, up to the cap.</summary>
        static int Level(GameState state, int exp, int growth, int cap)
        {
            int level = 1;
            while (level < cap && GrowthExp(state, level + 1, growth) <= exp) level++;
            return level;
        }
    }
}
