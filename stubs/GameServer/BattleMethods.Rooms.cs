// Stand-in for the game server: the battle server's multiplayer rooms. A room is named after its
// Photon room; it holds the host, the members (uid and deck) and its style. Rooms of the other
// players are seeded from server.json ("rooms"); the player's own live until left.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class BattleMethods
    {
        private const int MaxMembers = 4;
        private readonly Random random = new Random();
        private Dictionary<string, JObject> rooms;

        private void AddRoomMethods()
        {
            table["RoomCreate"] = RoomCreate;
            table["RoomSetStyle"] = p => RoomReply(Owned(p.Str(0)), r => { r["style_for"] = p.Int(1); r["style_goal"] = p.Int(2); });
            table["RoomUnlock"] = p => RoomReply(Owned(p.Str(0)), r => { r["use_key"] = 0; r["roomkey"] = ""; });
            table["RoomInfo"] = p => RoomReply(Find(p.Str(0)), r => { });
            table["RoomLive"] = p => { Find(p.Str(0))["live_stamp"] = state.Now; return new JObject(); };
            table["RoomMemberKick"] = p => RoomReply(Owned(p.Str(0)), r => Members(r).Where(m => (string)m["uid"] == p.Str(1) && (string)m["uid"] != state.Uid).ToList().ForEach(m => m.Remove()));
            table["RoomLeave"] = RoomLeave;
            table["RoomSearch"] = RoomSearch;
            table["RoomJoin"] = RoomJoin;
        }

        private Dictionary<string, JObject> Rooms => rooms ??= ((JArray)state.Server["rooms"] ?? new JArray()).Cast<JObject>()
            .Select(r => (JObject)r.DeepClone()).ToDictionary(r => (string)r["room_id"]);

        private static JArray Members(JObject room) => (JArray)room["members"];

        private JObject Find(string roomId) =>
            roomId != null && Rooms.TryGetValue(roomId, out var room) ? room : throw RpcError.Game("rc_param_error");

        private JObject Owned(string roomId)
        {
            var room = Find(roomId);
            if ((string)room["owner"] != state.Uid) throw RpcError.Game("rc_param_error");
            return room;
        }

        /// <summary>params: [roomid (the Photon room), stage id, deck index, needroomkey (1 = a five-digit key), area]. The player leaves any other room.</summary>
        private JObject RoomCreate(RpcParams p)
        {
            string roomId = p.Str(0);
            if (string.IsNullOrEmpty(roomId) || state.Row("Stagelist", p.Int(1)) == null) throw RpcError.BadParams();
            LeaveAll();
            bool key = p.Int(3) == 1;
            var room = new JObject
            {
                ["room_id"] = roomId, ["owner"] = state.Uid, ["stage_id"] = p.Int(1), ["country"] = p.Int(4),
                ["style_for"] = 0, ["style_goal"] = 0, ["use_key"] = key ? 1 : 0,
                ["roomkey"] = key ? random.Next(0, 100000).ToString("D5") : "",
                ["members"] = new JArray(new JObject { ["uid"] = state.Uid, ["deck"] = p.Int(2) }),
            };
            Rooms[roomId] = room;
            return new JObject { ["my_roominfo"] = RoomInfo(room) };
        }

        /// <summary>
        /// params: [roomid, deck index, password]. Roomid "0" takes the first open room the password opens
        /// (with no password, the first open room without one). A refusal comes as error.message.
        /// </summary>
        private JObject RoomJoin(RpcParams p)
        {
            string roomId = p.Str(0), password = p.Str(2) ?? "";
            var open = Rooms.Values.Where(r => (string)r["owner"] != state.Uid && r["started"] == null).ToList();
            JObject room = roomId == "0"
                ? open.FirstOrDefault(r => password == "" ? (int)r["use_key"] == 0 : (int)r["use_key"] == 1 && (string)r["roomkey"] == password)
                : open.FirstOrDefault(r => (string)r["room_id"] == roomId);
            string refusal =
                room == null ? (password == "" || roomId != "0" ? "The room could not be found." : "No room has that password.")
                : roomId != "0" && (int)room["use_key"] == 1 && (string)room["roomkey"] != password ? "The password is wrong."
                : Members(room).Count >= MaxMembers && !InRoom(room) ? "The room is full." : null;
            if (refusal != null) return new JObject { ["error"] = new JObject { ["message"] = refusal } };
            if (!InRoom(room))
            {
                LeaveAll();
                Members(room).Add(new JObject { ["uid"] = state.Uid, ["deck"] = p.Int(1) });
            }
            return new JObject { ["my_roominfo"] = RoomInfo(room) };
        }

        private bool InRoom(JObject room) => Members(room).Any(m => (string)m["uid"] == state.Uid);

        /// <summary>params: [roomid]. The host's leaving closes the room; a room already gone is left.</summary>
        private JObject RoomLeave(RpcParams p)
        {
            if (p.Str(0) == null || !Rooms.TryGetValue(p.Str(0), out var room)) return new JObject();
            if ((string)room["owner"] == state.Uid) Rooms.Remove((string)room["room_id"]);
            else Members(room).Where(m => (string)m["uid"] == state.Uid).ToList().ForEach(m => m.Remove());
            return new JObject();
        }

        private void LeaveAll()
        {
            foreach (var room in Rooms.Values.Where(InRoom).ToList())
            {
                if ((string)room["owner"] == state.Uid) Rooms.Remove((string)room["room_id"]);
                else Members(room).Where(m => (string)m["uid"] == state.Uid).ToList().ForEach(m => m.Remove());
            }
        }

        /// <summary>params: [range, target, purpose] (Roomrule define ids). Open rooms of others without a key and with free places, in that style.</summary>
        private JObject RoomSearch(RpcParams p)
        {
            var found = Rooms.Values.Where(r => (string)r["owner"] != state.Uid && r["started"] == null && (int)r["use_key"] == 0
                    && Members(r).Count < MaxMembers && (int)r["country"] == p.Int(0) && (int)r["style_for"] == p.Int(1) && (int)r["style_goal"] == p.Int(2))
                .Select(r =>
                {
                    var leader = Guardians((string)r["owner"], 0).First();
                    return new JObject
                    {
                        ["photon_room_id"] = r["room_id"], ["privatekey"] = r["roomkey"], ["stage_id"] = r["stage_id"],
                        ["style_goal"] = r["style_goal"], ["style_for"] = r["style_for"], ["member_num"] = Members(r).Count,
                        ["user_id"] = r["owner"], ["user_name"] = Name((string)r["owner"]), ["oucrown"] = Crowns((string)r["owner"]),
                        ["leader_g_data_id"] = leader["guardian_id"], ["leader_g_level"] = leader["level"], ["leader_g_uuid"] = leader["unique_id"],
                    };
                });
            return new JObject { ["roomsearch_result"] = new JArray(found) };
        }

        private JObject RoomReply(JObject room, Action<JObject> change)
        {
            change(room);
            return new JObject { ["my_roominfo"] = RoomInfo(room) };
        }

        /// <summary>
        /// The room as my_roominfo: the four places go to the members' decks in join order (alone,
        /// the whole deck; two members two each; three, the host two; four, one each).
        /// </summary>
        private JObject RoomInfo(JObject room)
        {
            var members = Members(room).Cast<JObject>().ToList();
            string owner = (string)room["owner"];
            var guardians = new JArray();
            for (int i = 0; i < members.Count; i++)
            {
                string uid = (string)members[i]["uid"];
                int share = members.Count == 1 ? 4 : members.Count == 2 ? 2 : members.Count == 3 && i == 0 ? 2 : 1;
                foreach (var (g, n) in Guardians(uid, (int)members[i]["deck"]).Take(share).Select((g, n) => (g, n)))
                    guardians.Add(new JObject
                    {
                        ["data_id"] = g["guardian_id"], ["owner"] = uid, ["name"] = g["name"], ["luck"] = g["luck"], ["level"] = g["level"],
                        ["unique_id"] = g["unique_id"], ["x_persona"] = g["personal_id"], ["member_name"] = Name(uid), ["primary"] = n == 0,
                        ["can_kick"] = owner == state.Uid && uid != owner, ["rawdata"] = g.DeepClone(), ["ucrown"] = Crowns(uid),
                    });
            }
            return new JObject
            {
                ["room_id"] = room["room_id"], ["roomkey"] = room["roomkey"], ["use_key"] = room["use_key"], ["stage_id"] = room["stage_id"],
                ["country"] = room["country"], ["style_goal"] = room["style_goal"], ["style_for"] = room["style_for"],
                ["owner"] = new JObject { ["uid"] = owner }, ["guardians"] = guardians,
            };
        }

        private JObject Other(string uid) =>
            ((JArray)state.Player["others"]).Cast<JObject>().First(o => (string)o["uid"] == uid)["cache_userdata"] as JObject;

        /// <summary>A member's userdata: a player's who logged in from a device, else the seeded player's cache.</summary>
        private JToken Userdata(string uid) => state.PlayerOf(uid)?["userdata"] ?? Other(uid);

        private string Name(string uid) => (string)Userdata(uid)["name"];

        private int Crowns(string uid) => (int)Userdata(uid)["counter"]["trp"]["stg"];

        /// <summary>The member's deck: a device's player's from formation (three a deck after the first entry) and formation_4; another player's helper guardian.</summary>
        private IEnumerable<JObject> Guardians(string uid, int deck)
        {
            var player = state.PlayerOf(uid);
            if (player == null) return new[] { (JObject)Other(uid)["gd"] };
            var ud = player["userdata"];
            var ids = ud["formation"].Skip(1 + deck * 3).Take(3).Append(ud["formation_4"].ElementAtOrDefault(deck)).Select(t => (string)t);
            var owned = player["guardian"].Cast<JObject>().ToList();
            return ids.Select(id => owned.FirstOrDefault(g => (string)g["unique_id"] == id)).Where(g => g != null);
        }
    }
}
