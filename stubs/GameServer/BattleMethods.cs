// Stand-in for the game server: the battle server's JSON-RPC methods (RequestBattle). The table is
// filled by the partial files beside this one (rooms: BattleMethods.Rooms.cs; the multi
// battle: BattleMethods.Battle.cs).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class BattleMethods
    {
        private readonly GameState state;
        private readonly Dictionary<string, Func<RpcParams, JObject>> table = new Dictionary<string, Func<RpcParams, JObject>>();

        public IReadOnlyDictionary<string, Func<RpcParams, JObject>> Table => table;

        public BattleMethods(GameState state)
        {
            this.state = state;
            AddRoomMethods();
            AddBattleMethods();
        }
    }
}
