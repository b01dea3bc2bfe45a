// Stand-in for the Photon client library's ExitGames.Client.Photon types the game uses: the
// property Hashtable (a missing key reads as null), OperationResponse, and the ToStringFull
// helpers PUN adds to dictionaries and arrays.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }

        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        public override string ToString() => this.ToStringFull();
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public string ToStringFull() =>
            $"OperationResponse {OperationCode}: ReturnCode: {ReturnCode} ({DebugMessage}). Parameters: {Parameters.ToStringFull()}";
    }
}

// PUN names this class Extensions; here it is PhotonExtensions, as the game has its own
// namespace Extensions.
public static class PhotonExtensions
{
    public static string ToStringFull(this IDictionary origin)
    {
        if (origin == null) return "null";
        var parts = new List<string>();
        foreach (DictionaryEntry e in origin) parts.Add($"({e.Key.GetType().Name}){e.Key}=({e.Value?.GetType().Name ?? "null"}){e.Value}");
        return "{" + string.Join(", ", parts) + "}";
    }

    public static string ToStringFull(this object[] data) =>
        data == null ? "null" : string.Join(", ", data.Select(x => x?.ToString() ?? "null"));
}
