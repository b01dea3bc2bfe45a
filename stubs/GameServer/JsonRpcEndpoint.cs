// Stand-in for the game server: the JSON-RPC 2.0 envelope (see PROTOCOL.md). One endpoint per server
// (app, battle); calls run one at a time under the state's lock and each prints one line.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A failed call: Message is a Result_code key the client shows.</summary>
    public sealed class RpcError : Exception
    {
        public const int ParseError = -32700;
        public const int InvalidRequest = -32600;
        public const int MethodNotFound = -32601;
        public const int InvalidParams = -32602;
        public const int GameError = 1;

        public int Code { get; }

        public RpcError(int code, string resultCodeKey) : base(resultCodeKey)
        {
            Code = code;
        }

        public static RpcError Game(string resultCodeKey) => new RpcError(GameError, resultCodeKey);
        public static RpcError BadParams() => new RpcError(InvalidParams, "rc_param_error");
    }

    /// <summary>Positional parameters of a call, with type checks that answer rc_param_error.</summary>
    public sealed class RpcParams
    {
        private readonly JArray items;

        public RpcParams(JArray items)
        {
            this.items = items ?? new JArray();
        }

        public int Count => items.Count;

        public JToken this[int index] => index < items.Count ? items[index] : null;

        public bool IsNull(int index) => this[index] == null || this[index].Type == JTokenType.Null;

        public int Int(int index)
        {
            var t = this[index];
            if (t == null) throw RpcError.BadParams();
            if (t.Type == JTokenType.Integer) return (int)t;
            if (t.Type == JTokenType.String && int.TryParse((string)t, out int v)) return v;
            throw RpcError.BadParams();
        }

        public string Str(int index)
        {
            var t = this[index];
            if (t == null || t.Type == JTokenType.Null) return null;
            if (t.Type == JTokenType.String || t.Type == JTokenType.Integer) return (string)t;
            throw RpcError.BadParams();
        }

        public IEnumerable<string> Strings() => items.Select(t => t.Type == JTokenType.Null ? null : (string)t);
    }

    public sealed class JsonRpcEndpoint
    {
        private readonly string name;
        private readonly IReadOnlyDictionary<string, Func<RpcParams, JObject>> methods;

        public GameState State { get; }

        public JsonRpcEndpoint(string name, IReadOnlyDictionary<string, Func<RpcParams, JObject>> methods, GameState state)
        {
            this.name = name;
            this.methods = methods;
            State = state;
        }

        /// <summary>
        /// A call's reply; device and sid are the caller's cookies (null when it has none), callerSid the
        /// session the caller holds after the call (null when none).
        /// </summary>
        public string Handle(string body, string device, string sid, out string callerSid)
        {
            callerSid = null;
            JToken id = JValue.CreateNull();
            string method = null;
            JObject reply;
            try
            {
                JObject request;
                // A batch (a JSON array) fails to parse as an object here and gets ParseError,
                // whereas JSON-RPC 2.0 answers a batch with an array of replies.
                try { request = JObject.Parse(body); }
                catch (JsonException) { throw new RpcError(RpcError.ParseError, "rc_param_error"); }
                // The "jsonrpc" member is never checked, and a request with no id still gets a
                // reply with id null, whereas JSON-RPC 2.0 sends no reply to such a notification.
                id = request["id"] ?? JValue.CreateNull();
                method = (string)request["method"];
                if (string.IsNullOrEmpty(method)) throw new RpcError(RpcError.InvalidRequest, "rc_param_error");
                var rawParams = request["params"];
                // Named parameters (an object) become the single positional parameter here, unlike
                // JSON-RPC 2.0, which passes them by name.
                if (rawParams != null && rawParams.Type != JTokenType.Null && rawParams.Type != JTokenType.Array)
                    rawParams = new JArray(rawParams);
                if (!methods.TryGetValue(method, out var handler))
                    throw new RpcError(RpcError.MethodNotFound, "rc_method_not_found");
                JObject result;
                lock (State)
                {
                    State.Enter(device, sid);
                    result = handler(new RpcParams(rawParams as JArray));
                    callerSid = State.CallerSid;
                    State.Keep();
                }
                reply = new JObject { ["jsonrpc"] = "2.0", ["result"] = result, ["id"] = id };
                Console.WriteLine("[" + name + "] " + method + " -> result {" + string.Join(", ", result.Properties().Select(p => p.Name)) + "}");
            }
            catch (RpcError e)
            {
                reply = new JObject
                {
                    ["jsonrpc"] = "2.0",
                    ["error"] = new JObject { ["code"] = e.Code, ["message"] = e.Message },
                    ["id"] = id,
                };
                Console.WriteLine("[" + name + "] " + (method ?? "?") + " -> error " + e.Code + " " + e.Message);
            }
            return reply.ToString(Formatting.None);
        }
    }
}
