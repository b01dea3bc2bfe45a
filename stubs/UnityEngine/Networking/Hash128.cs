// Stand-in for the engine's UnityEngine.Hash128: a 128-bit version hash written as 32 hex
// digits. JSON carries it as that string.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [JsonConverter(typeof(Hash128JsonConverter))]
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            u0 = u32_0;
            u1 = u32_1;
            u2 = u32_2;
            u3 = u32_3;
        }

        public bool isValid
        {
            get { return (u0 | u1 | u2 | u3) != 0; }
        }

        // Missing or bad digits count as zero, as the engine's parser does.
        public static Hash128 Parse(string hashString)
        {
            var digits = (hashString ?? "").Trim().PadRight(32, '0');
            var parts = new uint[4];
            for (var i = 0; i < 4; i++)
                uint.TryParse(digits.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out parts[i]);
            return new Hash128(parts[0], parts[1], parts[2], parts[3]);
        }

        public override string ToString()
        {
            return u0.ToString("x8") + u1.ToString("x8") + u2.ToString("x8") + u3.ToString("x8");
        }

        public bool Equals(Hash128 other)
        {
            return u0 == other.u0 && u1 == other.u1 && u2 == other.u2 && u3 == other.u3;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(u0, u1, u2, u3);
        }

        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }

    internal sealed class Hash128JsonConverter : JsonConverter<Hash128>
    {
        public override Hash128 ReadJson(JsonReader reader, Type objectType, Hash128 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? default(Hash128) : Hash128.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, Hash128 value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
