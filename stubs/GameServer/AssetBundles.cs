// Stand-in for the game's asset-bundle host: the bundles listed in data/assetbundles.json, in the
// byte form the engine stand-in's AssetBundle reads (stubs/UnityEngine/Networking/AssetBundle.cs).
// The manifest bundle ("android") lists every bundle with a hash made from its name; a bundle
// "<file>.unity3d" holds the one asset "<file>", which the engine stand-in builds like Resources.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class AssetBundles
    {
        private const string Manifest = "android";
        private readonly string[] names;

        public AssetBundles(string file)
        {
            names = File.Exists(file) ? JObject.Parse(File.ReadAllText(file))["bundles"].Select(t => (string)t).ToArray() : new string[0];
        }

        /// <summary>The bundle's bytes as text, or null when no such bundle is listed.</summary>
        public string Answer(string name)
        {
            if (name == Manifest)
                return new JObject { ["manifest"] = new JObject(names.Select(n => new JProperty(n, new JObject { ["hash"] = Hash(n), ["dependencies"] = new JArray() }))) }.ToString();
            if (!names.Contains(name)) return null;
            return new JObject { ["assets"] = new JArray(name.Substring(0, name.Length - ".unity3d".Length)) }.ToString();
        }

        private static string Hash(string name)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(name))).ToLowerInvariant();
        }
    }
}
