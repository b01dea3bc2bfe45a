/*
 * Tests that the game server host keeps players apart per device and keeps turn order within a
 * shared battle room. Each Device logs in as soon as it is built, and every later call posts a
 * JSON-RPC 2.0 request and blocks until the JSON reply comes back.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The server stand-in answers each device for its own player: the first device plays the seeded
	/// player, another gets its own copy, and a call carries the session its login gave (a cookie).
	/// </summary>
	public class AccountServerRulesTests : System.IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets a fresh host, and Dispose
		/// shuts it down afterwards.
		/// </summary>
		readonly GameServerHost host = GameServerHost.Start(0, JobScene.ServerData());

		public void Dispose() => host.Dispose();

		/// <summary>A device: its own cookies, as a phone keeps them.</summary>
		sealed class Device
		{
			/// <summary>
			/// Each Device has its own HttpClient and so its own cookie store. That is what lets
			/// the server tell two devices apart on one host.
			/// </summary>
			readonly HttpClient http = new HttpClient();
			readonly string url;
			public string Uid, Sid;

			public Device(GameServerHost host)
			{
				url = host.BaseUrl;
				// Login takes two steps: fetch a native token, then pass it to bridgelogin, whose
				// result carries the uid and sid.
				var token = (string)Call("/app", "session/bridge/nativetoken")["result"]["nativetoken"]["responseBody"]["nativeToken"];
				var login = Call("/app", "session/bridge/bridgelogin", token, 0)["result"];
				Uid = (string)login["uid"];
				Sid = (string)login["sid"];
			}

			public JObject Call(string path, string method, params object[] args)
			{
				// The args become the positional params in order. Every request uses id 1, because
				// the tests never match replies by id.
				var body = new JObject { ["jsonrpc"] = "2.0", ["method"] = method, ["params"] = JArray.FromObject(args), ["id"] = 1 };
				var reply = http.PostAsync(url + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
				return JObject.Parse(reply.Content.ReadAsStringAsync().Result);
			}

			/// <summary>
			/// Gives null when the reply has no error object.
			/// </summary>
			public string Error(string path, string method, params object[] args) => (string)Call(path, method, args)["error"]?["message"];
		}

		[Fact]
		public void EachDeviceReadsAndChangesOnlyItsOwnPlayer()
		{
			var a = new Device(host);
			var b = new Device(host);
			Assert.Equal("1000001", a.Uid);
			Assert.NotEqual(a.Uid, b.Uid);
			// A sid sent from another device's cookie session is rejected.
			Assert.Equal("rc_session_error", b.Error("/app", "session/login", a.Sid));

			a.Call("/app", "player/setname", "Ann");
			Assert.Equal("Ann", (string)a.Call("/app", "session/login", a.Sid)["result"]["userdata"]["name"]);
			Assert.Equal("Player", (string)b.Call("/app", "session/login", b.Sid)["result"]["userdata"]["name"]);
			// Every guardian that b lists must carry b's uid, not the seeded player's.
			Assert.All(b.Call("/app", "guardian/enumerate")["result"]["guardian"], g => Assert.Equal(b.Uid, (string)g["uid"]));
		}

		[Fact]
		public void ARoomsMembersActOnlyInTheirOwnTurns()
		{
			var a = new Device(host);
			var b = new Device(host);
			a.Call("/battle", "RoomCreate", "shared", 100301, 0, 0, 1003);
			var joined = b.Call("/battle", "RoomJoin", "shared", 0, "")["result"]["my_roominfo"];
			// Distinct keeps first-seen order, so the owners read a (the creator) then b.
			Assert.Equal(new[] { a.Uid, b.Uid }, joined["guardians"].Select(g => (string)g["owner"]).Distinct());
			Assert.NotNull(b.Error("/battle", "RoomStart", "shared"));
			Assert.NotNull(a.Call("/battle", "RoomStart", "shared")["result"]);

			// Both devices send the same action. Which one may act is not asserted, only that
			// exactly one succeeds and the other gets rc_param_error.
			var turns = new[] { a, b }.Select(d => d.Call("/battle", "actionPlayerHalf", "shared", 1, 0, 0)).ToList();
			Assert.Single(turns, t => t["result"] != null);
			Assert.Single(turns, t => (string)t["error"]?["message"] == "rc_param_error");
		}
	}
}
