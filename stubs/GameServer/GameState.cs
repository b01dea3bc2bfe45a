// Stand-in for the game server: everything it knows. The static tables (data/static/<Table>.json,
// each a dictionary keyed by the row ID as text), the server settings (data/server.json) and the
// players' states, kept in memory and changed only by the calls. The first device to log in plays
// the seeded player (data/player.json, or the keep file of an earlier run; with a keep file, written
// there after each call); each other device gets its own copy of the seed under a uid of its own.
// A call is answered for the player whose session it carries (Caller).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class GameState
    {
        /// <summary>
        /// Tables whose DATAPOOL property of the same name is read-only: the reply carries them under
        /// the settable property that backs it, so the client can deserialize a result into DATAPOOL.
        /// </summary>
        private static readonly Dictionary<string, string> SettableMember = new Dictionary<string, string>
        {
            ["Playername"] = "PlayerNames", ["Camerawork"] = "CameraWork", ["Enemygroup"] = "EnemyGroup",
            ["Enemypattern"] = "EnemyPattern", ["Hiteffect"] = "HitEffect", ["Ability"] = "Abilities",
            ["Player_guardian"] = "PlayerGuardians", ["Enemy_guardian"] = "EnemyGuardians",
            ["Areainfo"] = "AreaInfo", ["Areawave"] = "AreaWave", ["Item"] = "Items",
            ["Model3dbgcolorcurrection"] = "BgColorCurrection", ["Model3dguardianaction"] = "GuardianAction",
        };

        /// <summary>Tables DATAPOOL keeps as a list, not keyed by ID: the reply carries their rows as an array.</summary>
        private static readonly HashSet<string> ListTables = new HashSet<string> { "gacha_title_info_v2" };

        private readonly Dictionary<string, JObject> tables = new Dictionary<string, JObject>();
        private int serial;

        private readonly string seed;
        private readonly JObject first;
        private readonly Dictionary<string, JObject> devices = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> sessions = new Dictionary<string, JObject>();
        private JObject caller;

        public JObject Server { get; }

        /// <summary>The calling device's player; outside a call with a session, the seeded one.</summary>
        public JObject Player => caller ?? first;

        /// <summary>The player's session: setting it opens a new one and closes the last.</summary>
        public string Sid
        {
            get => sessions.FirstOrDefault(s => s.Value == Player).Key;
            set
            {
                foreach (string old in sessions.Where(s => s.Value == Player).Select(s => s.Key).ToList()) sessions.Remove(old);
                sessions[value] = Player;
            }
        }
        public string NativeToken { get; set; }

        /// <summary>Where the player is kept across runs (null: the seed each run).</summary>
        public string KeepFile { get; }

        public GameState(string dataDir, string keepFile = null)
        {
            KeepFile = keepFile;
            foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "static"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
                tables[Path.GetFileNameWithoutExtension(file)] = JObject.Parse(File.ReadAllText(file));
            Server = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "server.json")));
            seed = File.ReadAllText(Path.Combine(dataDir, "player.json"));
            first = JObject.Parse(File.Exists(keepFile) ? File.ReadAllText(keepFile) : seed);
        }

        /// <summary>The calling device (its cookie), null outside a call.</summary>
        public string Device { get; private set; }

        /// <summary>The caller's session, null when the call carries none of a known player.</summary>
        public string CallerSid => caller == null ? null : Sid;

        /// <summary>A call from a device (its cookie) in a session (its cookie, null before the login).</summary>
        public void Enter(string device, string sid)
        {
            Device = device;
            if (sid == null || !sessions.TryGetValue(sid, out caller)) devices.TryGetValue(device ?? "", out caller);
        }

        /// <summary>
        /// The device's player at its login: the seeded one for the first device, else a copy of the
        /// seed whose own uid stands where the seed's does.
        /// </summary>
        public void SignIn()
        {
            string device = Device;
            if (device == null || devices.TryGetValue(device, out caller)) return;
            if (!devices.ContainsValue(first)) caller = first;
            else
            {
                string seedUid = (string)first["userdata"]["uid"];
                string uid = (long.Parse(seedUid) + 1000000 + devices.Count).ToString();
                caller = JObject.Parse(seed.Replace("\"" + seedUid + "\"", "\"" + uid + "\""));
            }
            devices[device] = caller;
        }

        /// <summary>The player of a uid who has logged in from a device (or the seeded one), else null.</summary>
        public JObject PlayerOf(string uid) =>
            devices.Values.Append(first).FirstOrDefault(p => (string)p["userdata"]["uid"] == uid);

        /// <summary>Writes the seeded player to the keep file, if there is one.</summary>
        public void Keep()
        {
            if (KeepFile != null) File.WriteAllText(KeepFile, first.ToString());
        }

        public long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public IEnumerable<string> TableNames => tables.Keys;

        public static string ReplyMember(string table) => SettableMember.TryGetValue(table, out var m) ? m : table;

        /// <summary>The whole table, or an empty one when the server has no rows for that name.</summary>
        public JObject Table(string name) => tables.TryGetValue(name, out var t) ? t : new JObject();

        /// <summary>A table as staticdata/enumerate hands it out.</summary>
        public JToken TableReply(string name) =>
            ListTables.Contains(name) ? new JArray(Table(name).Properties().Select(p => p.Value.DeepClone())) : Table(name).DeepClone();

        public JObject Row(string table, int id) => Table(table)[id.ToString()] as JObject;

        /// <summary>A new id for a session, token or owned object.</summary>
        public string NewId(string prefix)
        {
            serial++;
            return prefix + Now.ToString("x") + serial.ToString("x4");
        }

        public string Uid => (string)Player["userdata"]["uid"];

        /// <summary>
        /// The player's userdata as of now: stamina recovers one point per interval up to the rank's
        /// maximum (Playerrank.stamina_max), ap.nowtime carries the server time, and the trophies
        /// whose goals the counters reached are earned.
        /// </summary>
        public JObject Userdata()
        {
            var ud = (JObject)Player["userdata"];
            var ap = (JObject)ud["ap"];
            long now = Now;
            var rank = Row("Playerrank", (int)ud["rank"]);
            int max = rank != null ? (int)rank["stamina_max"] : (int)ap["maximum"];
            int interval = (int)ap["interval"];
            long stamp = (long?)Player["ap_stamp"] ?? now;
            int current = (int)ap["current"];
            if (current >= max)
            {
                stamp = now;
            }
            else
            {
                long gained = (now - stamp) / interval;
                current = (int)Math.Min(max, current + gained);
                stamp = current >= max ? now : stamp + gained * interval;
            }
            ap["current"] = current;
            ap["maximum"] = max;
            ap["nowtime"] = now;
            ap["timeleft"] = current >= max ? interval : (int)(interval - (now - stamp));
            Player["ap_stamp"] = stamp;
            EarnTrophies(ud);
            return (JObject)ud.DeepClone();
        }

        /// <summary>
        /// Earns, now and once, each trophy of the Trophy table whose goal (prog_goal) the player's
        /// counter its prog_id names has reached; counter.trp.stg counts the trophies earned.
        /// </summary>
        private void EarnTrophies(JObject ud)
        {
            var earned = (JArray)(Player["trophy"] ??= new JArray());
            foreach (var row in Table("Trophy").Properties().Select(r => (JObject)r.Value))
                if (!earned.Any(t => (int)t["trophy_id"] == (int)row["ID"]) && Progress(ud, (int)row["prog_id"]) >= (int)row["prog_goal"])
                    earned.Add(new JObject { ["trophy_id"] = row["ID"], ["complete"] = Now });
            ud["counter"]["trp"]["stg"] = earned.Count;
        }

        /// <summary>
        /// The player's progress counter a Trophy.prog_id names, numbered as Achievement.category_id
        /// (AchievementCategoryId): 1 rank, 2 serial and 3 total login days, 4 friend points, 5-9
        /// battles, 10-12 multiplay, 13-15 map, 16-21 guardian counters.
        /// </summary>
        private static int Progress(JObject ud, int progId)
        {
            var c = ud["counter"];
            switch (progId)
            {
                case 1: return (int)ud["rank"];
                case 10: return (int)c["mlt"]["g"] + (int)c["mlt"]["h"];
            }
            string[] names = { "", "", "tot.lc", "tot.lt", "tot.fp", "btl.bt", "btl.ct", "btl.nc", "btl.eb", "btl.ec", "", "mlt.h", "mlt.g",
                "map.ls", "map.qc", "map.tr", "gd.ug", "gd.rn", "gd.rz", "gd.lm", "gd.dt", "gd.d1" };
            return progId > 1 && progId < names.Length ? (int?)c.SelectToken(names[progId]) ?? 0 : 0;
        }

        /// <summary>Raises the player's counter at the path under userdata.counter ("btl.bt", "gd.rz"…) by the amount.</summary>
        public void Count(string path, int by = 1)
        {
            var counter = (JValue)Player["userdata"]["counter"].SelectToken(path);
            counter.Value = (int)counter + by;
        }

        /// <summary>A copy of a player list (guardian, gear, item_stone…), empty when absent.</summary>
        public JArray List(string name) => (JArray)(Player[name] ?? new JArray()).DeepClone();
    }
}
