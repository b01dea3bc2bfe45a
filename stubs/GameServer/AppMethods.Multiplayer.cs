// Stand-in for the game server: the multiplayer job's app method. fakeroom/quickstart starts a host's
// battle with helpers in place of other players (the room left on the battle server first), built as
// map/stagestart builds a single battle, at the half stamina a multiplayer stage costs.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private void AddMultiplayerMethods()
        {
            table["fakeroom/quickstart"] = FakeroomQuickstart;
        }

        /// <summary>
        /// params: [stage_id, helper uid, ...] (up to three). The battle of map/stagestart with the first
        /// helper, each further helper's guardian after it; the four places are shared as a room's
        /// (RoomInfo): the host keeps two of its deck with one or two helpers, one with three. The
        /// stamina spent is half the stage's. Each helper's guardian carries its owner's uid.
        /// </summary>
        private JObject FakeroomQuickstart(RpcParams p)
        {
            var helpers = Enumerable.Range(1, p.Count - 1).Select(p.Str).ToList();
            if (helpers.Count > 3) throw RpcError.BadParams();
            var others = state.List("others").Cast<JObject>().ToList();
            var extra = helpers.Skip(1).Select(uid => others.FirstOrDefault(o => (string)o["uid"] == uid) ?? throw RpcError.BadParams()).ToList();
            var stage = state.Row("Stagelist", p.Int(0)) ?? throw RpcError.BadParams();
            var ap = state.Player["userdata"]["ap"];
            int refund = (int)stage["use_stamina"] - (int)stage["use_stamina"] / 2;
            ap["current"] = (int)ap["current"] + refund;
            JObject reply;
            try { reply = StageStart(new RpcParams(new JArray(p.Int(0), helpers.FirstOrDefault()))); }
            catch (RpcError) { ap["current"] = (int)ap["current"] - refund; throw; }
            state.Count("mlt.h");

            var battleinit = (JObject)reply["battleinit"];
            var party = (JArray)battleinit["guardian"];
            int own = party.Count - (helpers.Count > 0 ? 1 : 0), keep = helpers.Count == 0 ? own : helpers.Count == 3 ? 1 : 2;
            for (int i = own - 1; i >= keep; i--) party.RemoveAt(i);
            foreach (var o in extra)
                ((JArray)battleinit["guardian"]).Add(BattleGuardian(state.Uid, (string)o["cache_userdata"]["name"], (JObject)o["cache_userdata"]["gd"]));
            // A helper's guardian is its owner's, so the battle's AI plays it (SingleBattlePlayer: every other uid).
            for (int i = 0; i < helpers.Count; i++)
                party[party.Count - helpers.Count + i]["uid"] = party[party.Count - helpers.Count + i]["_params"]["uid"] = helpers[i];
            state.Player["battle"]["battleinit"] = battleinit.DeepClone();
            reply["userdata"] = state.Userdata();
            return reply;
        }

        /// <summary>
        /// The battle of a room the host starts (the battle server's RoomStart): map/stagestart's battle
        /// at half the stamina, as above, for the room's guardians (my_roominfo's, each its owner's),
        /// the host first in the order; kept as the player's open battle. Returns the battleinit.
        /// </summary>
        internal JObject RoomBattleStart(int stageId, JArray roomGuardians)
        {
            var battleinit = (JObject)FakeroomQuickstart(new RpcParams(new JArray(stageId)))["battleinit"];
            battleinit["guardian"] = new JArray(roomGuardians.Select(g => BattleGuardian((string)g["owner"], (string)g["member_name"], (JObject)g["rawdata"])));
            battleinit["guardian_order"] = new JArray { new JArray(new[] { state.Uid }.Concat(roomGuardians.Select(g => (string)g["owner"])).Distinct()) };
            state.Player["battle"]["battleinit"] = battleinit.DeepClone();
            return battleinit;
        }
    }
}
