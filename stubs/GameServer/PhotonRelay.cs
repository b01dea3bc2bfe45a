// Stand-in for the Photon cloud: the relay the PUN stand-in's online mode talks to (POST /photon, see
// PROTOCOL.md). It keeps the rooms with their actors (numbered in join order; the lowest is the
// master client), the room's and each actor's properties, the buffered RPCs a later joiner is given,
// and each actor's queue of events, which its client polls. An actor that has not been heard from for
// ten seconds has left. Values (properties, RPC arguments) are the client's typed JSON and are kept
// and passed on as they came.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class PhotonRelay
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private sealed class Actor
        {
            public int Id;
            public string Name;
            public readonly Dictionary<string, JArray> Props = new Dictionary<string, JArray>();
            public readonly List<JObject> Events = new List<JObject>();
            public DateTime Seen = DateTime.UtcNow;
        }

        private sealed class Room
        {
            public int Max, Next = 1;
            public bool Open, Visible;
            public readonly Dictionary<string, JArray> Props = new Dictionary<string, JArray>();
            public readonly SortedDictionary<int, Actor> Actors = new SortedDictionary<int, Actor>();
            public readonly List<(int actor, JObject ev)> Buffered = new List<(int, JObject)>();
            public int Master => Actors.Keys.First();
        }

        private readonly object gate = new object();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

        public string Handle(string body)
        {
            var request = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            lock (gate)
            {
                foreach (var (name, room) in rooms.ToArray())
                    foreach (var actor in room.Actors.Values.Where(a => DateTime.UtcNow - a.Seen > Timeout).ToArray())
                        Remove(name, room, actor.Id, "timed out");
                return Answer(request).ToString(Formatting.None);
            }
        }

        private JObject Answer(JObject request)
        {
            string op = (string)request["op"], name = (string)request["room"] ?? string.Empty;
            rooms.TryGetValue(name, out var room);
            if (op == "join") return Join(name, room, request);
            int id = (int?)request["actor"] ?? 0;
            if (room == null || !room.Actors.TryGetValue(id, out var actor)) return new JObject { ["gone"] = true };
            actor.Seen = DateTime.UtcNow;
            switch (op)
            {
                case "poll":
                    var events = new JArray(actor.Events);
                    actor.Events.Clear();
                    return new JObject { ["events"] = events };
                case "leave":
                    Remove(name, room, id, "left");
                    return new JObject();
                case "kick":
                    int target = (int)request["target"];
                    if (id != room.Master) return Error(-2, "CloseConnection: Only the masterclient can kick another player.");
                    if (room.Actors.ContainsKey(target)) Remove(name, room, target, "kicked");
                    return new JObject();
                case "props":
                    return Props(room, id, request);
                case "rpc":
                    var ev = new JObject { ["ev"] = "rpc", ["actor"] = id, ["view"] = request["view"], ["method"] = request["method"], ["args"] = request["args"] };
                    string to = (string)request["to"];
                    foreach (var other in room.Actors.Values)
                        if (to == "all" || to == "others" && other.Id != id || to == "master" && other.Id == room.Master)
                            other.Events.Add((JObject)ev.DeepClone());
                    if ((bool?)request["buffered"] == true) room.Buffered.Add((id, ev));
                    return new JObject();
            }
            return Error(-2, "unknown op " + op);
        }

        // Creates the room when asked and it is missing, else joins it; the joiner is given the buffered
        // RPCs and the others hear of it.
        private JObject Join(string name, Room room, JObject request)
        {
            bool created = room == null;
            if (room == null && (bool?)request["create"] != true) return Error(32758, "Game does not exist");
            if (room != null && (bool?)request["join"] != true) return Error(32766, "A game with the specified id already exist.");
            if (room == null)
            {
                room = rooms[name] = new Room { Max = (int?)request["max"] ?? 0, Open = (bool?)request["open"] ?? true, Visible = (bool?)request["visible"] ?? true };
                Merge(room.Props, request["props"]);
            }
            else if (!room.Open) return Error(32764, "Game closed");
            else if (room.Max > 0 && room.Actors.Count >= room.Max) return Error(32765, "Game full");
            var actor = new Actor { Id = room.Next++, Name = (string)request["name"] ?? string.Empty };
            Merge(actor.Props, request["player"]);
            foreach (var other in room.Actors.Values)
                other.Events.Add(new JObject { ["ev"] = "join", ["actor"] = actor.Id, ["name"] = actor.Name, ["props"] = Table(actor.Props) });
            room.Actors[actor.Id] = actor;
            actor.Events.AddRange(room.Buffered.Select(b => (JObject)b.ev.DeepClone()));
            Console.WriteLine("[photon] " + name + " #" + actor.Id + " " + (created ? "created" : "joined"));
            return new JObject
            {
                ["actor"] = actor.Id, ["created"] = created, ["max"] = room.Max, ["open"] = room.Open, ["visible"] = room.Visible,
                ["props"] = Table(room.Props),
                ["players"] = new JArray(room.Actors.Values.Select(a => new JObject { ["actor"] = a.Id, ["name"] = a.Name, ["props"] = Table(a.Props) })),
            };
        }

        // Target 0 is the room (with its limits when sent), else that actor; the others hear the change.
        private static JObject Props(Room room, int id, JObject request)
        {
            int target = (int?)request["target"] ?? 0;
            var ev = new JObject { ["ev"] = "props", ["actor"] = id, ["target"] = target, ["props"] = request["props"] };
            if (target == 0)
            {
                Merge(room.Props, request["props"]);
                foreach (var limit in new[] { "max", "open", "visible" })
                    if (request[limit] != null) ev[limit] = request[limit];
                room.Max = (int?)request["max"] ?? room.Max;
                room.Open = (bool?)request["open"] ?? room.Open;
                room.Visible = (bool?)request["visible"] ?? room.Visible;
            }
            else if (room.Actors.TryGetValue(target, out var player))
            {
                Merge(player.Props, request["props"]);
                player.Name = (string)request["name"] ?? player.Name;
                ev["name"] = player.Name;
            }
            foreach (var other in room.Actors.Values.Where(a => a.Id != id)) other.Events.Add((JObject)ev.DeepClone());
            return new JObject();
        }

        // The actor leaves: its buffered RPCs go, the others hear of it, and an empty room closes.
        private void Remove(string name, Room room, int id, string why)
        {
            room.Actors.Remove(id);
            room.Buffered.RemoveAll(b => b.actor == id);
            foreach (var other in room.Actors.Values) other.Events.Add(new JObject { ["ev"] = "leave", ["actor"] = id });
            if (room.Actors.Count == 0) rooms.Remove(name);
            Console.WriteLine("[photon] " + name + " #" + id + " " + why);
        }

        // Properties come as the client's typed table {"h": [[key, value], …]}; a null value removes the key.
        private static void Merge(Dictionary<string, JArray> into, JToken table)
        {
            foreach (var pair in (table?["h"] as JArray ?? new JArray()).OfType<JArray>())
            {
                string key = pair[0].ToString(Formatting.None);
                if (pair[1].Type == JTokenType.Null) into.Remove(key);
                else into[key] = (JArray)pair.DeepClone();
            }
        }

        private static JObject Table(Dictionary<string, JArray> props) =>
            new JObject { ["h"] = new JArray(props.Values.Select(p => p.DeepClone())) };

        private static JObject Error(int code, string message) => new JObject { ["error"] = code, ["message"] = message };
    }
}
