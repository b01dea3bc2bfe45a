// Stand-in for the game server: the guardian job's app methods (the detail screen's lock and
// favourite flags). Each flips the flag of one of the player's own guardians and answers the
// changed guardian in guardian_change.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuardianMethods
    {
        public static void Register(GameState state, IDictionary<string, Func<RpcParams, JObject>> table)
        {
            table["guardian/lockflg"] = p => SetFlag(state, p, "lock_flg");
            table["guardian/selectionflg"] = p => SetFlag(state, p, "selection_flg");
        }

        /// <summary>params: [unique_id, flag 0/1]. An unknown guardian or a flag other than 0/1 is a bad call.</summary>
        static JObject SetFlag(GameState state, RpcParams p, string field)
        {
            string uniqueId = p.Str(0);
            int flag = p.Int(1);
            if (flag != 0 && flag != 1) throw RpcError.BadParams();
            var guardian = ((JArray)state.Player["guardian"]).OfType<JObject>()
                .FirstOrDefault(g => (string)g["unique_id"] == uniqueId) ?? throw RpcError.BadParams();
            guardian[field] = flag;
            return new JObject { ["guardian_change"] = new JArray(guardian.DeepClone()) };
        }
    }
}
