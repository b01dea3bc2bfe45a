/*
 * Drives the relay's HTTP endpoint with JSON requests, the way several devices sharing room "r"
 * would. Each request names an op, the room and the acting actor; Poll drains the events queued
 * for one actor. Join builds the join request with room and player property tables, and Rpc sends
 * a fixed typed argument payload to a target group. The single test is one ordered script, so each
 * step depends on who joined, who is master and what was buffered by the steps before it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The Photon relay's rules (PhotonRelay, POST /photon of the server stand-in), as the PUN
	/// stand-in of two or three devices meets them: actors numbered in join order, the master client
	/// passed on when the master leaves, RPC targets, buffered RPCs for a later joiner, properties seen
	/// by the others, and a room the relay does not hold.
	/// </summary>
	public class PhotonRelayTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own host and room
		/// state, and Dispose stops it.
		/// </summary>
		readonly GameServerHost host = GameServerHost.Start(0, JobScene.ServerData());
		readonly HttpClient client = new HttpClient();

		public void Dispose()
		{
			client.Dispose();
			host.Dispose();
		}

		/// <summary>
		/// Blocks on .Result and parses the body without checking the HTTP status, so refusals are
		/// read from the reply's "error" field.
		/// </summary>
		JObject Post(JObject request)
		{
			var content = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
			var response = client.PostAsync(host.BaseUrl + GameServerHost.PhotonPath, content).Result;
			return JObject.Parse(response.Content.ReadAsStringAsync().Result);
		}

		JObject Op(string op, int actor, JObject fields = null)
		{
			var request = new JObject { ["op"] = op, ["room"] = "r", ["actor"] = actor };
			if (fields != null) request.Merge(fields);
			return Post(request);
		}

		JObject Join(string name, bool create) => Post(new JObject
		{
			["op"] = "join", ["room"] = "r", ["join"] = true, ["create"] = create, ["max"] = 4, ["name"] = name,
			["props"] = Table("status", new JObject { ["i"] = 1 }), ["player"] = Table("owner", new JObject { ["s"] = name }),
		});

		/// <summary>
		/// Builds {"h": [[{"s": key}, value]]}, a pair list with a typed string key; the tests read
		/// values back through ["h"][0][1].
		/// </summary>
		static JObject Table(string key, JObject value) =>
			new JObject { ["h"] = new JArray { new JArray(new JObject { ["s"] = key }, value) } };

		JArray Poll(int actor) => (JArray)Op("poll", actor)["events"];

		/// <summary>
		/// The payload holds a long and a string array under type-tagged keys; the receiver must
		/// get them back unchanged.
		/// </summary>
		JObject Rpc(int actor, string method, string to, bool buffered = false) => Op("rpc", actor, new JObject
		{
			["view"] = 1, ["method"] = method, ["to"] = to, ["buffered"] = buffered,
			["args"] = new JObject { ["[o"] = new JArray(new JObject { ["l"] = 1700000000000L }, new JObject { ["[s"] = new JArray(new JObject { ["s"] = "x" }) }) },
		});

		[Fact]
		public void ActorsMasterRpcsAndPropertiesPassBetweenDevices()
		{
			// Joining without create before the room exists is refused with an error code.
			Assert.Equal(32758, (int)Join("B", create: false)["error"]);
			var a = Join("A", create: true);
			Assert.Equal(1, (int)a["actor"]);
			Assert.True((bool)a["created"]);
			var b = Join("B", create: false);
			Assert.Equal(2, (int)b["actor"]);
			Assert.Equal(new[] { "A", "B" }, b["players"].Select(p => (string)p["name"]));
			Assert.Equal(1, (int)b["props"]["h"][0][1]["i"]);
			Assert.Equal("join", (string)Poll(1).Single()["ev"]);

			Rpc(1, "ToOthers", "others");
			Rpc(2, "ToMaster", "master");
			Rpc(1, "Buffered", "others", buffered: true);
			Op("props", 2, new JObject { ["target"] = 2, ["props"] = Table("ready", new JObject { ["b"] = true }), ["name"] = "B" });
			var toA = Poll(1);
			// A is master, so it gets ToMaster and B's property change in send order, but not its
			// own ToOthers or Buffered.
			Assert.Equal(new[] { "ToMaster", "props" }, toA.Select(e => (string)(e["method"] ?? e["ev"])));
			Assert.True((bool)toA[1]["props"]["h"][0][1]["b"]);
			var toB = Poll(2);
			Assert.Equal(new[] { "ToOthers", "Buffered" }, toB.Select(e => (string)e["method"]));
			Assert.Equal(1, (int)toB[0]["actor"]);
			Assert.Equal(1700000000000L, (long)toB[0]["args"]["[o"][0]["l"]);
			Assert.Equal("x", (string)toB[0]["args"]["[o"][1]["[s"][0]["s"]);

			var c = Join("C", create: false);
			// A later joiner gets only the buffered RPC on its first poll, not the unbuffered ones
			// sent earlier.
			Assert.Equal("Buffered", (string)Poll((int)c["actor"]).Single()["method"]);
			// B is not master yet, so its kick is refused.
			Assert.Equal(-2, (int)Op("kick", 2, new JObject { ["target"] = 3 })["error"]);

			Op("leave", 1);
			Assert.Equal(1, (int)Poll(2).Last()["actor"]);
			Rpc(3, "ToNewMaster", "master");
			Assert.Equal("ToNewMaster", (string)Poll(2).Single()["method"]);
			Op("kick", 2, new JObject { ["target"] = 3 });
			Assert.True((bool)Op("poll", 3)["gone"]);
			// A's buffered RPC is not replayed to D once A has left, so D's first poll is empty.
			var d = Join("D", create: false);
			Assert.Equal(new[] { "B", "D" }, d["players"].Select(p => (string)p["name"]));
			Assert.Empty(Poll((int)d["actor"]));
		}
	}
}
