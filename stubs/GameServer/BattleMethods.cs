// Stand-in for the game server: the battle server's JSON-RPC methods (RequestBattle). None is needed
// by boot, login and the first home yet, so every method answers rc_method_not_found until the
// multiplayer jobs add theirs here.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class BattleMethods
    {
        public IReadOnlyDictionary<string, Func<RpcParams, JObject>> Table { get; } = new Dictionary<string, Func<RpcParams, JObject>>();
    }
}
