// Stand-in plumbing for PUN's online mode: the link to the Photon relay that the game-server
// stand-in hosts (POST /photon, stubs/GameServer/PROTOCOL.md). The relay's address is the proxy the
// engine's web requests take (HostProxy: the standard http_proxy variable, or the URL a host sets);
// with none there is no relay and rooms stay in this process. Requests go one at a time in the order
// made, each counted as the loop's outside work while in flight; while in a room a background task
// polls the actor's events. Answers and events are posted to the loop, so PhotonNetwork applies them
// at the start of a frame; nothing here touches an engine object. Values travel as typed JSON, so an
// RPC's arguments and the properties arrive as the types they were sent.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

internal sealed class RelayLink
{
    static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
    static readonly JsonSerializerSettings Reading = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
    static readonly (string tag, Type type)[] Types =
    {
        ("s", typeof(string)), ("b", typeof(bool)), ("i", typeof(int)), ("l", typeof(long)), ("y", typeof(byte)),
        ("t", typeof(short)), ("f", typeof(float)), ("d", typeof(double)), ("h", typeof(Hashtable)), ("o", typeof(object)),
    };
    static Task last = Task.CompletedTask;
    static int generation;

    readonly string url, room;
    readonly CancellationTokenSource stop = new CancellationTokenSource();

    internal int Actor { get; }

    // Joined as that actor: polls its events until the link is closed, handing each to the loop
    // (a {"ev":"gone"} when the relay no longer holds the actor).
    internal RelayLink(string url, string room, int actor, Action<JObject> events)
    {
        this.url = url;
        this.room = room;
        Actor = actor;
        int gen = generation;
        var token = stop.Token;
        Task.Run(async () =>
        {
            while (!token.IsCancellationRequested && gen == Volatile.Read(ref generation))
            {
                var reply = await Post(url, Op("poll"));
                bool gone = reply?["gone"] != null;
                var arrived = gone ? new JArray(new JObject { ["ev"] = "gone" }) : reply?["events"] as JArray;
                if (arrived != null && arrived.Count > 0)
                    EngineLoop.Post(() =>
                    {
                        foreach (JObject ev in arrived)
                            if (gen == generation && !token.IsCancellationRequested) events(ev);
                    });
                if (gone) break;
                await Task.WhenAny(Task.Delay(50, token));
            }
        });
    }

    // The relay's address: the proxy that a request to the Photon server would take, or null.
    internal static string Address(string serverAddress)
    {
        var proxy = new HostProxy();
        if (!Uri.TryCreate("http://" + (string.IsNullOrEmpty(serverAddress) ? "photon" : serverAddress) + "/", UriKind.Absolute, out var server)
            || proxy.IsBypassed(server)) return null;
        var at = proxy.GetProxy(server);
        return at == null ? null : new Uri(at, "/photon").AbsoluteUri;
    }

    // Sent after every request made before it; the answer (null when the relay was not reached) runs
    // on the loop.
    internal static void Send(string url, JObject request, Action<JObject> answered)
    {
        int gen = generation;
        EngineLoop.BeginOutsideWork();
        last = last.ContinueWith(_ => Post(url, request)).Unwrap().ContinueWith(t =>
        {
            EngineLoop.Post(() => { if (gen == generation) answered?.Invoke(t.Result); });
            EngineLoop.EndOutsideWork();
        });
    }

    // A request of this room's actor.
    internal void Request(string op, JObject fields = null)
    {
        var request = Op(op);
        if (fields != null) request.Merge(fields);
        Send(url, request, null);
    }

    // Leaves the room: no more polling.
    internal void Close()
    {
        if (stop.IsCancellationRequested) return;
        stop.Cancel();
        Request("leave");
    }

    // A new run (PhotonNetwork.Reset): answers and events still on their way are dropped, polls end.
    internal static void Reset() => Interlocked.Increment(ref generation);

    JObject Op(string op) => new JObject { ["op"] = op, ["room"] = room, ["actor"] = Actor };

    static async Task<JObject> Post(string url, JObject request)
    {
        try
        {
            using (var content = new StringContent(request.ToString(Formatting.None), Encoding.UTF8, "application/json"))
            using (var response = await Client.PostAsync(url, content))
                return response.IsSuccessStatusCode
                    ? JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync(), Reading) : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    // A value as typed JSON: {"i": 5}, {"s": "x"}, {"[s": [{"s": "x"}, …]} (an array of that element
    // type), {"h": [[key, value], …]} (a Hashtable); null stays null.
    internal static JToken Encode(object value)
    {
        if (value == null) return JValue.CreateNull();
        if (value is Hashtable table)
            return new JObject { ["h"] = new JArray(table.Select(p => new JArray(Encode(p.Key), Encode(p.Value)))) };
        if (value is Array array)
            return new JObject { ["[" + Tag(array.GetType().GetElementType())] = new JArray(array.Cast<object>().Select(Encode)) };
        return new JObject { [Tag(value.GetType())] = new JValue(value) };
    }

    internal static object Decode(JToken token)
    {
        if (token == null || token.Type == JTokenType.Null) return null;
        var typed = ((JObject)token).Properties().Single();
        if (typed.Name == "h")
        {
            var table = new Hashtable();
            foreach (var pair in typed.Value) table[Decode(pair[0])] = Decode(pair[1]);
            return table;
        }
        if (typed.Name[0] == '[')
        {
            var items = (JArray)typed.Value;
            var array = Array.CreateInstance(TypeOf(typed.Name.Substring(1)), items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(Decode(items[i]), i);
            return array;
        }
        return typed.Value.ToObject(TypeOf(typed.Name));
    }

    static string Tag(Type type) =>
        Types.FirstOrDefault(t => t.type == type).tag ?? throw new ArgumentException("cannot serialize(): " + type);

    static Type TypeOf(string tag) => Types.First(t => t.tag == tag).type;
}
