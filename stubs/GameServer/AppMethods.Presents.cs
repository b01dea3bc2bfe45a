// Stand-in for the game server: the present box's methods (present/extract, present/open). Taking a
// present moves its reward into the player's state (points, stones, tickets, orbs, guardians, gear).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private void AddPresentMethods()
        {
            table["present/extract"] = PresentExtract;
            table["present/open"] = PresentOpen;
        }

        /// <summary>Userdata members the Normalitem point_type adds to (1 friend point, 2 coin, 3 skill point, 4 exp).</summary>
        private static readonly Dictionary<int, string> PointMember = new Dictionary<int, string>
        {
            [1] = "friend_point", [2] = "coin_free", [3] = "skill_point", [4] = "exp",
        };

        /// <summary>
        /// params: [box id], or ["*"] for every present not yet taken. Each wanted box still in the box
        /// is taken (its reward given, is_get and is_open set) unless it has expired. The result carries
        /// the box as present/enumerate answers it, presentbox_open (success, fail_capacity, fail_expire)
        /// and the userdata.
        /// </summary>
        private JObject PresentExtract(RpcParams p)
        {
            string wanted = p.Str(0);
            if (string.IsNullOrEmpty(wanted)) throw RpcError.BadParams();
            long now = state.Now;
            var box = (JArray)(state.Player["presentbox"] ??= new JArray());
            var success = new JArray();
            var expired = new JArray();
            foreach (JObject present in box.Cast<JObject>().Where(b => (int)b["is_get"] == 0).ToList())
            {
                if (wanted != "*" && wanted != (string)present["box_id"]) continue;
                var shown = Shown(present, now);
                if ((int)shown["is_expire"] == 1)
                {
                    expired.Add(shown);
                    continue;
                }
                GiveReward((int)present["item_type"], (int)present["item_id"], (int)present["item_num"], now);
                present["is_get"] = 1;
                present["is_open"] = 1;
                success.Add(Shown(present, now));
            }
            var result = PresentEnumerate(new RpcParams(new JArray()));
            result["presentbox_open"] = new JObject { ["success"] = success, ["fail_capacity"] = new JArray(), ["fail_expire"] = expired };
            result["userdata"] = state.Userdata();
            return result;
        }

        /// <summary>params: [box id]. Marks the box opened (as the client does for an expired one) and answers the box.</summary>
        private JObject PresentOpen(RpcParams p)
        {
            string id = p.Str(0);
            if (string.IsNullOrEmpty(id)) throw RpcError.BadParams();
            var present = ((JArray)(state.Player["presentbox"] ?? new JArray())).Cast<JObject>().FirstOrDefault(b => (string)b["box_id"] == id);
            if (present == null) throw RpcError.BadParams();
            present["is_open"] = 1;
            return PresentEnumerate(new RpcParams(new JArray()));
        }

        /// <summary>A box as the client sees it: is_expire in place of limit_stamp.</summary>
        private static JObject Shown(JObject present, long now)
        {
            var shown = (JObject)present.DeepClone();
            long limit = (long?)shown["limit_stamp"] ?? 0;
            shown.Remove("limit_stamp");
            shown["is_expire"] = limit != 0 && limit < now ? 1 : 0;
            return shown;
        }

        /// <summary>Adds a reward of the given type (CONSTPARAM.ENUM_reward_type) to the player's state.</summary>
        private void GiveReward(int type, int id, int num, long now)
        {
            switch (type)
            {
                case 1:
                    var item = state.Row("Normalitem", id) ?? throw RpcError.Game("rc_param_error");
                    var ud = (JObject)state.Player["userdata"];
                    if (PointMember.TryGetValue((int)item["point_type"], out var member))
                        ud[member] = (int)ud[member] + num;
                    break;
                case 2: AddCount("item_stone", id, num); break;
                case 3: AddCount("item_ticket", id, num); break;
                case 5: AddCount("item_guardian", id, num); break;
                case 4:
                    for (int i = 0; i < num; i++) AddGuardian(id, now);
                    break;
                case 6:
                    for (int i = 0; i < num; i++) AddGear(id, now);
                    break;
                default:
                    throw RpcError.Game("rc_param_error");
            }
        }

        private void AddCount(string list, int id, int num)
        {
            var items = (JArray)(state.Player[list] ??= new JArray());
            var row = items.Cast<JObject>().FirstOrDefault(i => (int)i["id"] == id);
            if (row == null) items.Add(new JObject { ["id"] = id, ["num"] = num });
            else row["num"] = (int)row["num"] + num;
        }

        private void AddGuardian(int guardianId, long now)
        {
            var list = (JArray)(state.Player["guardian"] ??= new JArray());
            list.Add(GuardianMethods.NewGuardian(state, guardianId, now));
        }

        private void AddGear(int gearId, long now)
        {
            var row = state.Row("Gear_main", gearId) ?? throw RpcError.Game("rc_param_error");
            var list = (JArray)(state.Player["gear"] ??= new JArray());
            list.Add(new JObject
            {
                ["uid"] = state.Uid, ["unique_id"] = state.NewId("ge"), ["gear_id"] = gearId, ["gd_uid"] = "",
                ["lock_flg"] = 0, ["rare"] = 1, ["stamp"] = now,
                ["mainslot"] = new JArray(new JObject { ["P"] = row["main_proc"], ["R"] = 1, ["V"] = row["e_value"] }),
                ["subslot"] = new JArray(),
            });
        }
    }
}
