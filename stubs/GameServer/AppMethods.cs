// Stand-in for the game server: the app server's JSON-RPC methods (RequestApp) that boot, login and
// the first home call. Each reply is computed from the call, the player's state and the tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private static readonly string[] ItemLists = { "item_gear", "item_guardian", "item_stone", "item_ticket" };

        private readonly GameState state;
        private readonly Dictionary<string, Func<RpcParams, JObject>> table;

        public IReadOnlyDictionary<string, Func<RpcParams, JObject>> Table => table;

        public AppMethods(GameState state)
        {
            this.state = state;
            table = new Dictionary<string, Func<RpcParams, JObject>>
            {
                ["staticdata/enumerate"] = StaticdataEnumerate,
                ["session/gamestatus"] = _ => new JObject { ["maintenance"] = state.Server["maintenance"].DeepClone() },
                ["session/bridge/nativetoken"] = NativeToken,
                ["session/bridge/bridgelogin"] = BridgeLogin,
                ["session/createuserdata"] = CreateUserData,
                ["session/login"] = Login,
                ["player/peopleget"] = _ => new JObject { ["people_get"] = state.Player["people_get"].DeepClone(), ["uselimit"] = state.Player["uselimit"].DeepClone() },
                ["player/setpush"] = SetPush,
                ["player/setname"] = SetName,
                ["player/registreward"] = RegistReward,
                ["map/enumerate"] = _ => new JObject { ["map"] = state.List("map") },
                ["quest/enumerate"] = _ => new JObject { ["quest_receive"] = state.List("quest_receive"), ["quest_clear"] = state.Player["quest_clear"].DeepClone(), ["userdata"] = state.Userdata() },
                ["gear/enumerate"] = _ => new JObject { ["gear"] = state.List("gear"), ["userdata"] = state.Userdata() },
                ["guardian/enumerate"] = _ => new JObject { ["guardian"] = state.List("guardian"), ["userdata"] = state.Userdata() },
                ["item/enumerate"] = ItemEnumerate,
                ["player/skill_enumerate"] = _ => new JObject { ["playerskill"] = state.Player["playerskill"].DeepClone(), ["userdata"] = state.Userdata() },
                ["present/enumerate"] = PresentEnumerate,
                ["info/enumerate"] = InfoEnumerate,
                ["trophy/enumerate"] = TrophyEnumerate,
                ["helper/enumerate"] = HelperEnumerate,
                ["quest/order"] = QuestOrder,
                ["quest/advfinish"] = QuestAdvFinish,
            };
            AddPresentMethods();
            AddFriendMethods();
            AddRankingMethods();
            AddBookMethods();
            AddHomeMethods();
            AddOtherMethods();
            AddGearMethods();
            AddShopMethods();
            AddTestMethods();
            AddGachaMethods();
            AddBattleMethods();
            AddMultiplayerMethods();
            AddStoryMethods();
            AddTutorialMethods();
            GuardianMethods.Register(state, table);
        }

        /// <summary>
        /// params: the table names wanted (none = every table the server holds). The result carries
        /// dataver, the maintenance status and each table held under its DATAPOOL member name; a name
        /// the server holds no table for is left out, so the client's copy is kept.
        /// </summary>
        private JObject StaticdataEnumerate(RpcParams p)
        {
            var result = new JObject
            {
                ["dataver"] = state.Server["dataver"].DeepClone(),
                ["maintenance"] = state.Server["maintenance"].DeepClone(),
            };
            var names = p.Count == 0 ? state.TableNames.ToList() : p.Strings().ToList();
            foreach (string name in names)
            {
                if (name == null) throw RpcError.BadParams();
                if (state.TableNames.Contains(name))
                    result[GameState.ReplyMember(name)] = name == "Timemanagement" ? TimemanagementTable() : state.TableReply(name);
            }
            return result;
        }

        private JObject NativeToken(RpcParams p)
        {
            state.NativeToken = state.NewId("nt");
            return new JObject
            {
                ["nativetoken"] = new JObject
                {
                    ["responseBody"] = new JObject { ["nativeToken"] = state.NativeToken },
                    ["statusCode"] = 200,
                },
            };
        }

        /// <summary>params: [nativeSessionId, hikitugistatus]. Opens a new session for the calling device's player.</summary>
        private JObject BridgeLogin(RpcParams p)
        {
            if (p.Count < 2) throw RpcError.BadParams();
            p.Int(1);
            state.SignIn();
            state.Sid = state.NewId("sid");
            return new JObject { ["uid"] = state.Uid, ["sid"] = state.Sid };
        }

        /// <summary>params: [sid]. A new account: its first name comes with no wait, and it starts the tutorial, whose battle is a single one.</summary>
        private JObject CreateUserData(RpcParams p)
        {
            CheckSession(p.Str(0));
            state.Player["unnamed"] = true;
            state.Player["userdata"]["tutorial_step"] = FirstTutorialStep;
            state.Player["matchSetting"]["playStyle"] = SinglePlay;
            return new JObject { ["uid"] = state.Uid };
        }

        /// <summary>
        /// params: [sid] at login, or none for the later login-bonus check within the session.
        /// </summary>
        private JObject Login(RpcParams p)
        {
            if (p.Count > 0) CheckSession(p.Str(0));
            else if (state.Sid == null) throw RpcError.Game("rc_session_error");
            long now = state.Now;
            var ud = (JObject)state.Player["userdata"];
            // A login on a new day counts a login day (tot.lt), and a serial one (tot.lc) if the last was the day before.
            long lastDay = (long)ud["login_stamp"] / 86400, today = now / 86400;
            var tot = ud["counter"]["tot"];
            if (lastDay != today)
            {
                tot["lt"] = (int)tot["lt"] + 1;
                tot["lc"] = lastDay == today - 1 ? (int)tot["lc"] + 1 : 1;
            }
            ud["login_stamp"] = now;
            var friendPoints = CollectHelperPoints(now);
            return new JObject
            {
                ["battle_resume"] = state.Player["battle_resume"].DeepClone(),
                ["notice_friend_request"] = state.List("friend_receive").Count,
                ["helper_friendpoint_get"] = friendPoints,
                ["loginbonus_get"] = LoginBonuses(now),
                ["matchSetting"] = state.Player["matchSetting"].DeepClone(),
                ["userdata"] = state.Userdata(),
                ["people_get"] = state.Player["people_get"].DeepClone(),
            };
        }

        private void CheckSession(string sid)
        {
            if (string.IsNullOrEmpty(sid) || sid != state.Sid) throw RpcError.Game("rc_session_error");
        }

        /// <summary>
        /// Friend points for the helpers lent since the last collection: Helper_friendpoint row 1 is
        /// the points per lend to a friend, row 2 per lend to anyone else.
        /// </summary>
        private JObject CollectHelperPoints(long now)
        {
            long since = (long?)state.Player["helper_friendpoint_stamp"] ?? 0;
            var lends = state.List("helper_lend_history").Where(h => (long?)h["stamp"] > since).ToList();
            int friends = lends.Count(h => (int?)h["is_friend"] == 1);
            int others = lends.Count - friends;
            int point = friends * HelperPoint(1) + others * HelperPoint(2);
            var ud = (JObject)state.Player["userdata"];
            ud["friend_point"] = (int)ud["friend_point"] + point;
            state.Count("tot.fp", point);
            state.Player["helper_friendpoint_stamp"] = now;
            return new JObject { ["friend_num"] = friends, ["other_num"] = others, ["point"] = point, ["stamp"] = now };
        }

        private int HelperPoint(int id) => (int?)state.Row("Helper_friendpoint", id)?["point"] ?? 0;

        /// <summary>
        /// One step of each login-bonus campaign (Loginbonus_group, rewards from its
        /// Loginbonus_catalog_dict tab, keyed by the title-cased catalog_tab as PresentCell reads it)
        /// per UTC day; the rewards go to the present box.
        /// </summary>
        private JArray LoginBonuses(long now)
        {
            var result = new JArray();
            long today = now / 86400;
            var progress = (JObject)(state.Player["loginbonus"] ??= new JObject());
            foreach (var group in state.Table("Loginbonus_group").Properties().Select(g => (JObject)g.Value))
            {
                if (!TimeActive((int)group["tm_id"], now)) continue;
                string id = (string)group["ID"];
                var mine = (JObject)(progress[id] ??= new JObject { ["days"] = 0, ["day"] = 0 });
                if ((long)mine["day"] == today) continue;
                string tabKey = CultureInfo.InvariantCulture.TextInfo.ToTitleCase((string)group["catalog_tab"]);
                var tab = state.Table("Loginbonus_catalog_dict")[tabKey] as JObject;
                if (tab == null) continue;
                int days = (int)mine["days"] + 1;
                var step = CatalogDay(tab, days);
                if (step == null)
                {
                    if ((int)group["is_loop"] != 1) continue;
                    days = 1;
                    step = CatalogDay(tab, days);
                    if (step == null) continue;
                }
                mine["days"] = days;
                mine["day"] = today;
                var rewards = new JArray();
                foreach (var r in step["reward"] ?? new JArray())
                {
                    var reward = new JObject { ["item_type"] = r["type"], ["item_id"] = r["id"], ["item_num"] = r["num"] };
                    rewards.Add(reward);
                    AddPresent(reward, new JObject { ["id"] = group["ID"], ["t"] = 1, ["opt"] = days.ToString() }, now);
                }
                result.Add(new JObject { ["bonus_id"] = group["ID"], ["days"] = days, ["pos"] = days, ["rewards"] = rewards });
            }
            return result;
        }

        private static JObject CatalogDay(JObject tab, int days) =>
            tab.Properties().Select(p => (JObject)p.Value).FirstOrDefault(r => (int)r["days"] == days);

        /// <summary>tm_id 0 is always on; otherwise one of the Timemanagement windows holds now.</summary>
        private bool TimeActive(int tmId, long now)
        {
            if (tmId == 0) return true;
            var tm = TimemanagementNow(state.Row("Timemanagement", tmId));
            if (tm == null) return false;
            var begins = tm["tm_begin"].Select(t => (long)t).ToList();
            var ends = tm["tm_end"].Select(t => (long)t).ToList();
            return begins.Where((b, i) => b <= now && i < ends.Count && now < ends[i]).Any();
        }

        private void AddPresent(JObject item, JObject cause, long now)
        {
            var box = (JArray)(state.Player["presentbox"] ??= new JArray());
            box.Add(new JObject
            {
                ["box_id"] = state.NewId("pb"),
                ["uid"] = state.Uid,
                ["item_type"] = item["item_type"],
                ["item_id"] = item["item_id"],
                ["item_num"] = item["item_num"],
                ["cause_type"] = cause["t"],
                ["cause"] = cause,
                ["is_get"] = 0,
                ["is_open"] = 0,
                ["stamp"] = now,
                ["limit_stamp"] = 0,
            });
        }

        private JObject SetPush(RpcParams p)
        {
            string token = p.Str(0);
            if (token == null) throw RpcError.BadParams();
            state.Player["people_get"]["androidRegistrationId"] = token;
            return new JObject();
        }

        /// <summary>
        /// params: the new name; it becomes the player's name. A new account's first name (after
        /// session/createuserdata) starts no wait; a rename sets name_stamp, and the next one is
        /// refused (rc_changename_wait) until Sd_define 1's player_name_cooltime_min (else a day) has passed.
        /// </summary>
        private JObject SetName(RpcParams p)
        {
            string name = p.Str(0);
            if (string.IsNullOrEmpty(name)) throw RpcError.BadParams();
            var ud = (JObject)state.Player["userdata"];
            long now = state.Now;
            bool first = state.Player.Remove("unnamed");
            if (!first)
            {
                int minutes = (int?)state.Row("Sd_define", 1)?["player_name_cooltime_min"] ?? 1440;
                if (now < (long)ud["name_stamp"] + minutes * 60L) throw RpcError.Game("rc_changename_wait");
                ud["name_stamp"] = now;
            }
            ud["name"] = name;
            return new JObject { ["name"] = name, ["userdata"] = state.Userdata() };
        }

        /// <summary>
        /// The account-link reward, once: server.json's registreward items go to the present box.
        /// </summary>
        private JObject RegistReward(RpcParams p)
        {
            var ud = (JObject)state.Player["userdata"];
            if ((long)ud["registreward_stamp"] != 0) throw RpcError.Game("rc_already_received");
            long now = state.Now;
            ud["registreward_stamp"] = now;
            var rewards = new JArray();
            foreach (var r in state.Server["registreward"])
            {
                rewards.Add(new JObject { ["big"] = 0, ["type"] = r["type"], ["id"] = r["id"], ["num"] = r["num"] });
                AddPresent(new JObject { ["item_type"] = r["type"], ["item_id"] = r["id"], ["item_num"] = r["num"] },
                    new JObject { ["id"] = -1, ["t"] = 0, ["opt"] = "", ["jp"] = r["jp"], ["en"] = r["en"] }, now);
            }
            return new JObject { ["userdata"] = state.Userdata(), ["people_get"] = state.Player["people_get"].DeepClone(), ["reward"] = rewards };
        }

        /// <summary>params: the item lists wanted (item_gear, item_guardian, item_stone, item_ticket); none = all.</summary>
        private JObject ItemEnumerate(RpcParams p)
        {
            var names = p.Count == 0 ? ItemLists : p.Strings().ToArray();
            var result = new JObject();
            foreach (string name in names)
            {
                if (!ItemLists.Contains(name)) throw RpcError.BadParams();
                result[name] = state.List(name);
            }
            return result;
        }

        /// <summary>
        /// The present box: unread = not yet taken, history = taken; is_expire is set once the box's
        /// limit_stamp (0 = none) has passed. params: box ids to restrict it to, or none.
        /// </summary>
        private JObject PresentEnumerate(RpcParams p)
        {
            long now = state.Now;
            var wanted = p.Count == 0 ? null : new HashSet<string>(p.Strings());
            var unread = new JArray();
            var history = new JArray();
            foreach (JObject box in state.List("presentbox"))
            {
                if (wanted != null && !wanted.Contains((string)box["box_id"])) continue;
                long limit = (long?)box["limit_stamp"] ?? 0;
                box.Remove("limit_stamp");
                box["is_expire"] = limit != 0 && limit < now ? 1 : 0;
                ((int)box["is_get"] == 0 ? unread : history).Add(box);
            }
            return new JObject { ["presentbox_enum"] = new JObject { ["unread"] = unread, ["history"] = history } };
        }

        /// <summary>params: [startIndex]. The notices of server.json whose startAt..endAt holds now.</summary>
        private JObject InfoEnumerate(RpcParams p)
        {
            int start = p.Count == 0 ? 0 : p.Int(0);
            var now = DateTimeOffset.FromUnixTimeSeconds(state.Now);
            var live = state.Server["notices"]
                .Where(n => DateTimeOffset.Parse((string)n["startAt"], CultureInfo.InvariantCulture) <= now
                         && now < DateTimeOffset.Parse((string)n["endAt"], CultureInfo.InvariantCulture))
                .ToList();
            int perPage = (int)state.Server["notices_per_page"];
            return new JObject
            {
                ["information_get"] = new JObject
                {
                    ["statusCode"] = 200,
                    ["url"] = "",
                    ["responseBody"] = new JObject
                    {
                        ["entry"] = new JArray(live.Skip(start).Take(perPage).Select(n => n.DeepClone())),
                        ["startIndex"] = start,
                        ["itemsPerPage"] = perPage,
                        ["totalResults"] = live.Count,
                    },
                },
            };
        }

        /// <summary>The trophies the Trophy table defines, each with the time the player earned it (0 = not yet).</summary>
        private JObject TrophyEnumerate(RpcParams p) => new JObject { ["trophy"] = Trophies() };

        /// <summary>
        /// params: none, or [1] to pull a fresh list. The helpers offered for a stage: each friend,
        /// then each other player (is_friend 0), with the name, counters and guardian of the cached
        /// player data.
        /// </summary>
        private JObject HelperEnumerate(RpcParams p)
        {
            var list = new JArray();
            var friends = state.List("friend");
            var strangers = state.List("others").Where(o => !friends.Any(f => (string)f["friend_uid"] == (string)o["uid"]))
                .Select(o => new JObject { ["friend_uid"] = o["uid"], ["cache_userdata"] = o["cache_userdata"], ["is_friend"] = 0 });
            foreach (var f in friends.Concat(strangers))
            {
                var ud = (JObject)f["cache_userdata"];
                list.Add(new JObject
                {
                    ["uid"] = f["friend_uid"].DeepClone(),
                    ["name"] = ud["name"].DeepClone(),
                    ["is_friend"] = (int?)f["is_friend"] ?? 1,
                    ["is_used"] = 0,
                    ["counter"] = ud["counter"].DeepClone(),
                    ["gd"] = ud["gd"].DeepClone(),
                });
            }
            return new JObject { ["helper"] = new JObject { ["helper_list"] = list } };
        }

        /// <summary>
        /// params: [quest_id]. Accepts a quest of the Questlist not yet received: it joins the
        /// player's received quests with its first errand open; the reply carries that change.
        /// </summary>
        private JObject QuestOrder(RpcParams p)
        {
            int questId = p.Int(0);
            var quest = state.Row("Questlist", questId);
            if (quest == null) throw RpcError.BadParams();
            var received = (JArray)(state.Player["quest_receive"] ?? (state.Player["quest_receive"] = new JArray()));
            if (received.Any(q => (int)q["quest_id"] == questId)) throw RpcError.BadParams();
            var otukai = new JArray();
            foreach (var id in (JArray)quest["otukai_id"] ?? new JArray())
                otukai.Add(new JObject { ["id"] = id.DeepClone(), ["is_open"] = otukai.Count == 0 ? 1 : 0, ["is_clear"] = 0, ["cnt"] = 0 });
            var order = new JObject
            {
                ["quest_id"] = questId,
                ["otukai"] = otukai,
                ["start_stamp"] = state.Now,
                ["limit_stamp"] = 0,
                ["clear_stamp"] = 0,
            };
            received.Add(order);
            return new JObject { ["userdata"] = state.Userdata(), ["quest_receive_change"] = new JArray(order.DeepClone()) };
        }

        /// <summary>
        /// params: [scenario_id, quest_id]. The end of a story scene (an unknown scene is
        /// rc_param_error): a scene of an errand whose clear needs no scene changes nothing, so the
        /// reply carries the player's data only; see AdvFinishProgress for the rest.
        /// </summary>
        private JObject QuestAdvFinish(RpcParams p)
        {
            int scenarioId = p.Int(0);
            if (state.Table("adventuretalk_js")["M" + scenarioId] == null) throw RpcError.BadParams();
            return AdvFinishProgress(scenarioId, p.Int(1));
        }
    }
}
