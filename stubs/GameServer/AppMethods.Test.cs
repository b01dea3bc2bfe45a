// Stand-in for the game server: the debug client's test methods (test/mkdummy, test/ensureuserdata,
// test/battlestart), computed from the player's state and the tables. The editor-only test/set*
// requests are never sent (ObservableJRpc.EditorOnlyRequest), so they have no method here.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        private void AddTestMethods()
        {
            table["test/mkdummy"] = MakeDummy;
            table["test/ensureuserdata"] = EnsureUserData;
            table["test/battlestart"] = TestBattleStart;
        }

        /// <summary>
        /// Dummy data for a test account: one new guardian of each Player_guardian row (the client
        /// then puts the first three in deck 0).
        /// </summary>
        private JObject MakeDummy(RpcParams p)
        {
            long now = state.Now;
            foreach (var row in state.Table("Player_guardian").Properties())
                AddGuardian(int.Parse(row.Name), now);
            return new JObject { ["guardian"] = state.List("guardian"), ["userdata"] = state.Userdata() };
        }

        /// <summary>params: [sid]. Opens the one player's session under the debug client's own sid.</summary>
        private JObject EnsureUserData(RpcParams p)
        {
            string sid = p.Str(0);
            if (string.IsNullOrEmpty(sid)) throw RpcError.BadParams();
            state.Sid = sid;
            return new JObject { ["uid"] = state.Uid, ["sid"] = sid, ["userdata"] = state.Userdata() };
        }

        /// <summary>
        /// params: [stage_id, helper guardian_id, helper level]. A battle of the stage (BattleInit)
        /// without stamina or clear rewards: the current deck's guardians and a helper made from its
        /// Player_guardian row at that level (1 to its levelcap). It is kept as the player's open battle.
        /// </summary>
        private JObject TestBattleStart(RpcParams p)
        {
            int stageId = p.Int(0), helperId = p.Int(1), level = p.Int(2);
            var helper = state.Row("Player_guardian", helperId);
            var waves = state.Row("Areawave", stageId);
            if (state.Row("Stagelist", stageId) == null || waves == null || helper == null || level < 1 || level > (int)helper["levelcap"])
                throw RpcError.BadParams();
            var ud = (JObject)state.Player["userdata"];
            var guardians = new JArray(DeckGuardians(ud)
                .Select(u => state.List("guardian").FirstOrDefault(g => (string)g["unique_id"] == u))
                .Where(g => g != null)
                .Select(g => BattleGuardian(state.Uid, (string)ud["name"], (JObject)g)));
            var gd = new JObject
            {
                ["unique_id"] = "test_helper", ["guardian_id"] = helperId, ["name"] = helper["name"], ["level"] = level,
                ["reincarnation"] = 0, ["luck"] = helper["minluck"] ?? 0, ["boost_hp"] = 0, ["boost_atk"] = 0, ["boost_def"] = 0,
                ["boost_int"] = 0, ["boost_mgr"] = 0, ["boost_luck"] = 0, ["personal_id"] = 1, ["gears"] = new JArray(),
            };
            guardians.Add(BattleGuardian("0", "", gd));
            var battleinit = BattleInit(stageId, waves, guardians, new JObject());
            state.Player["battle"] = new JObject { ["stage_id"] = stageId, ["battleinit"] = battleinit.DeepClone() };
            return new JObject { ["battleinit"] = battleinit, ["userdata"] = state.Userdata() };
        }
    }
}
