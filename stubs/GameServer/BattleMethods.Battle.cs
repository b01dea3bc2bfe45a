// Stand-in for the game server: the battle server's multi battle (the methods MultiBattlePlayer calls).
// RoomStart builds the room's battle as map/stagestart builds a single one, for the room's guardians
// with their owners' uids (AppMethods.RoomBattleStart), and runs the game's own battle core on it
// (jalraren.battle.v20150427.BattleCorePP, from the game's assembly) as SingleBattlePlayer runs it on
// the client; each step answers the core's turn log as battlelog and keeps it for getReplay, which the
// members who did not send the step ask for. A step out of turn or phase is refused (rc_param_error);
// the client retires on any error. The core reads its static tables from DATAPOOL.ROOT: a server on
// its own fills them from its tables (as staticdata/enumerate hands them out) before the first battle.
using System.Collections.Generic;
using System.Linq;
using jalraren.battle.v20150427;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class BattleMethods
    {
        private readonly Dictionary<string, BattleCorePP> battles = new Dictionary<string, BattleCorePP>();
        // The last log of each kind a room's battle answered: r (start), p (a player half), e (the enemy half), c (continue), and n<wave> (the next wave after that one).
        private readonly Dictionary<string, Dictionary<string, SingleTurnbattleLogs>> replays = new Dictionary<string, Dictionary<string, SingleTurnbattleLogs>>();
        private AppMethods app;

        private void AddBattleMethods()
        {
            table["RoomStart"] = RoomStart;
            table["actionPlayerHalf"] = ActionPlayerHalf;
            table["actionEnemyHalf"] = p => Step(p.Str(0), "e", core => core.gamedata.gamestates == gamephasing.HALF_2_ENEMY && IsOwner(p.Str(0)),
                core => { core.actionEnemyHalf(); return core.currentTurnResult; });
            table["NextWave"] = NextWave;
            table["Continue"] = Continue;
            table["getReplay"] = GetReplay;
            table["changeOwnerMe"] = ChangeOwnerMe;
            table["getResultInfo"] = p => new JObject { ["battleresult"] = ToJson(Battle(p.Str(0), core => core.gamedata.gamestates == gamephasing.PLAYER_WIN).getResult(state.Uid)) };
            table["catchDroppedItems"] = p => new JObject { ["dropresult"] = ToJson(Battle(p.Str(0), core => true).catchDroppedItems(((JArray)p[1] ?? new JArray()).Select(t => (object)(int)t).ToArray(), state.Uid)) };
            table["getCurrentState"] = p => new JObject { ["getAfter"] = ToJson(Battle(p.Str(0), core => true).getCurrentState()) };
            table["getResumeData"] = p => new JObject { ["resumedata"] = ToJson(Battle(p.Str(0), core => true).getResumeMultiplay()) };
            table["MemberDisconnect"] = MemberDisconnect;
            // What went wrong in a member's battle (ObservableJsonrpcClient.ReportMultiBattleEvent): taken and left unanswered.
            table["ReportMultiBattleEvent"] = p => new JObject();
        }

        private AppMethods App => app ??= new AppMethods(state);

        /// <summary>
        /// params: [roomid]. The host starts its room's battle (once): the stage's battle for the room's
        /// guardians (RoomInfo's shares), kept as the player's open battle; the room no longer takes
        /// members. battlelog: the first wave.
        /// </summary>
        private JObject RoomStart(RpcParams p)
        {
            string roomId = p.Str(0);
            var room = Owned(roomId);
            if (room["started"] != null) throw RpcError.Game("rc_param_error");
            var init = App.RoomBattleStart((int)room["stage_id"], (JArray)RoomInfo(room)["guardians"]);
            LoadStaticTables();
            var core = new BattleCorePP();
            core.SingleBattleInit((int)room["stage_id"], init.ToObject<battlesysteminit_t>(), null, roomId, false);
            room["started"] = true;
            battles[roomId] = core;
            replays[roomId] = new Dictionary<string, SingleTurnbattleLogs>();
            return Answer(roomId, "r", core.loadNextWave(false, "0"));
        }

        /// <summary>params: [roomid, ability, enemy target, player target]. The player's guardian whose turn it is acts.</summary>
        private JObject ActionPlayerHalf(RpcParams p) =>
            Step(p.Str(0), "p", core => core.gamedata.gamestates == gamephasing.HALF_1_PLAYER && core.gamedata.player[core.gamedata.currentplayer].owner == state.Uid,
                core => { core.actionPlayerHalf(p.Int(1), p.Int(2), p.Int(3)); return core.currentTurnResult; });

        /// <summary>
        /// params: [roomid, internal wave number of the cleared wave]. Each member asks after the wave is
        /// cleared: the first loads the next wave, the others get the same log.
        /// </summary>
        private JObject NextWave(RpcParams p)
        {
            string key = "n" + p.Int(1);
            if (replays.TryGetValue(p.Str(0) ?? "", out var kept) && kept.TryGetValue(key, out var log) && battles[p.Str(0)].gamedata.gamestates != gamephasing.NEED_NEXTWAVE)
                return new JObject { ["battlelog"] = ToJson(log) };
            return Step(p.Str(0), key, core => core.gamedata.gamestates == gamephasing.NEED_NEXTWAVE, core => core.loadNextWave(false, "0"));
        }

        /// <summary>params: [roomid]. The host continues a lost battle: 100 coins (map/singlecontinue), the party revived.</summary>
        private JObject Continue(RpcParams p)
        {
            Battle(p.Str(0), core => core.gamedata.gamestates == gamephasing.PLAYER_LOSE && IsOwner(p.Str(0)));
            App.Table["map/singlecontinue"](new RpcParams(new JArray()));
            return Step(p.Str(0), "c", core => true, core => core.Continuing());
        }

        /// <summary>params: [roomid, the caller's last timeline time, kind (r, p, e, c)]. The last log of that kind, its rows after that time.</summary>
        private JObject GetReplay(RpcParams p)
        {
            Battle(p.Str(0), core => true);
            if (!replays[p.Str(0)].TryGetValue(p.Str(2) ?? "", out var log)) throw RpcError.Game("rc_param_error");
            var reply = ToJson(log);
            reply["timeline"] = new JArray(((JArray)reply["timeline"]).Where(t => (long)t["tltime"] > (p[1]?.ToObject<long>() ?? 0)));
            return new JObject { ["battlelog"] = reply };
        }

        /// <summary>params: [roomid, new master's uid]. A member takes the room over when the master left; only for oneself.</summary>
        private JObject ChangeOwnerMe(RpcParams p)
        {
            var room = Find(p.Str(0));
            if (p.Str(1) != state.Uid || !InRoom(room)) throw RpcError.Game("rc_param_error");
            room["owner"] = state.Uid;
            return new JObject();
        }

        /// <summary>params: [roomid, uids]. The master reports members gone: their guardians fall (hp 0). player_after: the party's states.</summary>
        private JObject MemberDisconnect(RpcParams p)
        {
            var core = Battle(p.Str(0), c => IsOwner(p.Str(0)));
            foreach (var guardian in ((JArray)p[1] ?? new JArray()).SelectMany(uid => core.gamedata.player.by_owner((string)uid)))
                guardian.hp = 0;
            return new JObject { ["player_after"] = JArray.FromObject(core.gamedata.player.enumerateAllGuardiansStates()) };
        }

        private bool IsOwner(string roomId) => (string)Find(roomId)["owner"] == state.Uid;

        /// <summary>The room's running battle, when the player is in the room and the step fits the battle's phase.</summary>
        private BattleCorePP Battle(string roomId, System.Func<BattleCorePP, bool> fits)
        {
            var room = Find(roomId);
            battles.TryGetValue(roomId ?? "", out var core);
            if (!InRoom(room) || core == null || !fits(core)) throw RpcError.Game("rc_param_error");
            return core;
        }

        private JObject Step(string roomId, string kind, System.Func<BattleCorePP, bool> fits, System.Func<BattleCorePP, SingleTurnbattleLogs> step) =>
            Answer(roomId, kind, step(Battle(roomId, fits)));

        private JObject Answer(string roomId, string kind, SingleTurnbattleLogs log)
        {
            replays[roomId][kind] = log;
            return new JObject { ["battlelog"] = ToJson(log) };
        }

        private static JObject ToJson(object value) => JObject.FromObject(value);

        /// <summary>The static tables the core reads, from this server's tables, when DATAPOOL.ROOT holds none yet.</summary>
        private void LoadStaticTables()
        {
            if (DATAPOOL.ROOT.Abilities != null && DATAPOOL.ROOT.Player_guardian != null) return;
            var tables = App.Table["staticdata/enumerate"](new RpcParams(new JArray()));
            DATAPOOL.ROOT.safeupdateDP(tables.ToObject<DATAPOOL>());
        }
    }
}
