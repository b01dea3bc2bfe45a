using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GameServer;
using Newtonsoft.Json.Linq;
using UniRx;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The multiplayer job: the home's multiplayer entry (40) takes new room conditions from its
	/// dialog (Roomrule); from the story map the room list (111) finds the seeded open room of
	/// another player, a tap joins it as a member (44, RoomJoin, the Photon room of the other
	/// device), a chat line is sent over the Photon RPC and shown over the player's own cell, and the
	/// cancel button leaves the room (RoomLeave) back to the list.
	/// </summary>
	[Collection("DATAPOOL")]
	public class MultiplayerJobTests : JobScene
	{
		[Fact]
		public void PlayerFindsJoinsChatsInAndLeavesARoom()
		{
			var screens = PlayFromHome("tap closeButton", "tap MultiButton", "wait 2", "tap conditionChangeButton", "wait 1",
				"tap 4", "tap 8", "tap okButton", "screen", "back", "wait 2", "tap StoryButton", "wait 4", "tap JoinMultiButton", "wait 4", "screen",
				"tap cellBase(Clone)/selfButton", "wait 4", "screen", "tap chatButton", "tap chatButtonRes(Clone)#1", "screen",
				"tap cancelButton", "wait 2", "screen");
			string entry = screens[0], list = screens[1], room = screens[2], chat = screens[3], left = screens[4];
			Assert.StartsWith("MatchingSearchSettingSccreen", entry);
			Assert.Contains("conditionText2: Beginners", entry);
			Assert.Contains("conditionText3: Clear it", entry);

			Assert.StartsWith("MatchingRoomListScreen", list);
			Assert.Contains("cellBase(Clone)/playerNameText: Rival", list);
			Assert.Contains("cellBase(Clone)/stageNameText: Plains 2", list);
			Assert.DoesNotContain("Nova", list);

			Assert.StartsWith("MatchingReceptionScreen", room);
			Assert.Contains("Cell1/partyInfomations/playerNameText: Rival", room);
			Assert.Contains("Cell2/partyInfomations/guardianStatus/guardianNameText: Flamewing", room);
			Assert.Contains("Cell3/partyInfomations/guardianStatus/guardianNameText: Aquafin", room);
			Assert.Contains("Cell2/chatMessagePosition/chatWindowRes(Clone)/chatText: Hello!", chat);

			Assert.StartsWith("MatchingRoomListScreen", left);
			Assert.Contains("memberNowText: 1", left);
		}

		/// <summary>
		/// A password join (40 → 24 → 72 → 43): a password no room has is refused with the server's
		/// message and the player is sent back to the password screen as having left; the right one
		/// joins the keyed room, its key shown.
		/// </summary>
		[Fact]
		public void AWrongPasswordIsRefusedAndTheRightOneJoins()
		{
			string[] Digits(string d) => d.Select(c => "tap button" + c).ToArray();
			var screens = PlayFromHome(new[] { "tap closeButton", "tap MultiButton", "wait 2", "tap passowrdButton", "wait 4", "tap sortieButton", "wait 2" }
				.Concat(Digits("11111")).Concat(new[] { "tap okButton", "wait 4", "screen", "tap buttonCenter", "wait 3", "screen", "tap buttonCenter", "tap clearButton" })
				.Concat(Digits("24680")).Concat(new[] { "tap okButton", "wait 4", "screen" }).ToArray());
			string refused = screens[0], back = screens[1], joined = screens[2];

			Assert.Contains("CommonDialog(Clone)/messageText: No room has that password.", refused);
			Assert.StartsWith("MatchingPasswordScreen", back);
			Assert.Contains("messageText: You have left the room.", back);
			Assert.StartsWith("MatchingReceptionScreen", joined);
			Assert.Contains("passwordText: 24680", joined);
			Assert.Contains("Cell1/partyInfomations/playerNameText: Sage", joined);
			Assert.Contains("Cell2/partyInfomations/playerNameText: Alice", joined);
		}

		/// <summary>
		/// Hosting from a stage of a multiplayer area (Twin Ruins: StageSelectScreen.OpenStage opens
		/// the recruit dialog, 109): new conditions, no password, the party (24, MatchingDeckScreen),
		/// the room (44) made on Photon and the server (RoomCreate, RoomSetStyle) in the chosen style,
		/// the host's chat line; alone for 20 seconds, the room takes in three helpers
		/// (helper/enumerate), and the start saves the party (guardian/setformation4) and opens the
		/// battle (fakeroom/quickstart, screen 10). The battle is played with the helpers as
		/// SingleBattlePlayer plays a room of helpers: the host's attacks by taps, each helper's turn
		/// by the battle's AI (its guardian its owner's); the win goes to map/stagefinish, the result
		/// (35) and back to the stage board, where the review promotion follows a multiplayer result.
		/// </summary>
		[Fact]
		public void AHostOpensARoomInTheChosenStyleAndWinsItsBattleWithHelpers()
		{
			var attacks = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 8).SelectMany(c => c);
			var screens = PlayFromHome(new[] { "tap closeButton", "tap StoryButton", "wait 5", "tap 1003Twin Ruins/button", "wait 5",
				"tap ButtonContainer/resTileLine1(Clone)/Tiles[2]/SelfButton", "wait 3", "screen",
				"tap conditionChangeButton", "wait 1", "tap 5", "tap 9", "tap okButton", "tap randomButton", "wait 4", "tap sortieButton", "wait 5", "screen",
				"tap chatButton", "tap chatButtonRes(Clone)#2", "screen", "wait 20", "screen", "tap startButton", "wait 8", "screen", "wait 20" }
				.Concat(attacks).Concat(new[] { "wait 8", "tap nextButton", "wait 3", "screen", "tap levelupLayer", "wait 3", "tap okButton", "wait 5", "screen" }).ToArray());
			Assert.Contains("MatchingRecruitSelectDialog", screens[0]);
			Assert.StartsWith("MatchingReceptionScreen", screens[1]);
			Assert.Contains("roomTargetText: Veterans", screens[1]);
			Assert.Contains("roomPurposeText: Hunt items", screens[1]);
			Assert.Contains("Cell1/partyInfomations/playerNameText: Alice", screens[1]);
			Assert.Contains("Cell1/chatMessagePosition/chatWindowRes(Clone)/chatText: Let's go!", screens[2]);
			Assert.Contains("Cell2/partyInfomations/playerNameText: Nova", screens[3]);
			Assert.Contains("Cell4/partyInfomations/playerNameText: Wren", screens[3]);
			Assert.StartsWith("Battle2DController", screens[4]);
			Assert.Equal(100301, DATAPOOL.ROOT.battleinit.stage_id);
			Assert.Equal(4, DATAPOOL.ROOT.battleinit.guardian.Length);
			Assert.Equal((int)new GameState(ServerData()).Userdata()["ap"]["current"] - 6 / 2, (int)Server.Userdata()["ap"]["current"]);
			Assert.Equal(new[] { "1000001", "1000004", "1000005", "1000006" }, DATAPOOL.ROOT.battleinit.guardian.Select(g => g.uid));

			Assert.StartsWith("ResultController", screens[5]);
			Assert.Contains("guardian0/guardianNameText: Flamewing", screens[5]);
			Assert.StartsWith("StageSelectScreen", screens[6]);
			Assert.Contains("dialogs: ReviewPromoDialog", screens[6]);
			Assert.False(DATAPOOL.ROOT.battlefinish.isSinglePlay);
		}

		/// <summary>A host's room with a password shows its key; the release button opens it to all (RoomUnlock).</summary>
		[Fact]
		public void AHostReleasesTheRoomsPassword()
		{
			var screens = PlayFromHome("tap closeButton", "tap StoryButton", "wait 5", "tap 1003Twin Ruins/button", "wait 5",
				"tap ButtonContainer/resTileLine1(Clone)/Tiles[2]/SelfButton", "wait 3", "tap passowrdButton", "wait 4", "tap sortieButton", "wait 5", "screen",
				"tap releaseButton", "wait 3", "screen");
			Assert.Matches("passwordText: [0-9]{5}", screens[0]);
			Assert.Contains("releaseButton", screens[0]);
			Assert.DoesNotContain("passwordText", screens[1]);
			Assert.DoesNotContain("releaseButton", screens[1]);
		}
	}

	/// <summary>
	/// What RoomJoin refuses (an error message, the player stays out): a wrong password for a
	/// room, a password no room has; the right password joins (leaving the room the player was in),
	/// RoomSearch lists only other players' rooms of the asked style without a key;
	/// only the host unlocks or restyles a room, and the host's leaving closes it; the helpers a host's
	/// room takes in (is_friend 0) are offered, and fakeroom/quickstart starts the host's battle with up
	/// to three of them at half the stamina.
	/// </summary>
	public class MultiplayerServerRulesTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly BattleMethods battle;

		public MultiplayerServerRulesTests()
		{
			battle = new BattleMethods(state);
		}

		JObject Call(string method, params object[] args) => battle.Table[method](new RpcParams(JArray.FromObject(args)));

		static string Refusal(JObject reply) => (string)reply["error"]?["message"];

		[Fact]
		public void JoinNeedsTheRoomsPasswordAndAFreePlace()
		{
			Assert.Equal("The password is wrong.", Refusal(Call("RoomJoin", "room-1000003", 0, "11111")));
			Assert.Equal("No room has that password.", Refusal(Call("RoomJoin", "0", 0, "11111")));
			Call("RoomJoin", "room-1000004", 0, "");
			Assert.Equal(3, Call("RoomInfo", "room-1000004")["my_roominfo"]["guardians"].Select(g => (string)g["owner"]).Distinct().Count());

			var joined = Call("RoomJoin", "0", 0, "24680")["my_roominfo"];
			Assert.Equal("room-1000003", (string)joined["room_id"]);
			Assert.Equal(new[] { "1000003", "1000001", "1000001" }, joined["guardians"].Select(g => (string)g["owner"]));
			Assert.Equal(2, Call("RoomInfo", "room-1000004")["my_roominfo"]["guardians"].Select(g => (string)g["owner"]).Distinct().Count());
		}

		[Fact]
		public void OnlyTheHostChangesItsRoomAndItsLeavingClosesIt()
		{
			var created = Call("RoomCreate", "mine", 100101, 0, 1, 1)["my_roominfo"];
			Assert.Matches("^[0-9]{5}$", (string)created["roomkey"]);
			Assert.Equal(new[] { "Flamewing", "Aquafin", "Stonehorn" }, created["guardians"].Select(g => (string)g["name"]));
			Assert.Equal(0, (int)Call("RoomUnlock", "mine")["my_roominfo"]["use_key"]);
			Assert.Throws<RpcError>(() => Call("RoomUnlock", "room-1000002"));
			Assert.Throws<RpcError>(() => Call("RoomSetStyle", "room-1000002", 4, 8));

			Call("RoomLeave", "mine");
			Assert.Throws<RpcError>(() => Call("RoomInfo", "mine"));
			Assert.Empty(Call("RoomLeave", "mine"));
		}

		[Fact]
		public void HelpersForARoomIncludeOtherPlayersThanFriends()
		{
			var helpers = new AppMethods(state).Table["helper/enumerate"](new RpcParams(new JArray(1)))["helper"]["helper_list"];
			var friends = state.Player["friend"].Select(f => (string)f["friend_uid"]).ToList();
			Assert.All(helpers, h => Assert.Equal(friends.Contains((string)h["uid"]) ? 1 : 0, (int)h["is_friend"]));
			Assert.Contains(helpers, h => (int)h["is_friend"] == 0 && h["counter"]["trp"] != null);
		}

		[Fact]
		public void HelpersStartTheHostsBattleAtHalfTheStamina()
		{
			var app = new AppMethods(state);
			int before = (int)state.Userdata()["ap"]["current"];
			var init = app.Table["fakeroom/quickstart"](new RpcParams(new JArray(100101, "1000004", "1000005", "1000006")))["battleinit"];
			Assert.Equal(new[] { "Flamewing", "Stonehorn", "Flamewing", "Galeclaw" },
				init["guardian"].Select(g => (string)g["_params"]["name"]));
			Assert.Equal(before - 5 / 2, (int)state.Userdata()["ap"]["current"]);
			Assert.Throws<RpcError>(() => app.Table["fakeroom/quickstart"](new RpcParams(new JArray(100101, "1000004", "1000005", "1000006", "1000002"))));
		}

		[Fact]
		public void SearchListsOpenRoomsOfTheStyleWithoutAKey()
		{
			Assert.Equal(new[] { "room-1000002" }, Call("RoomSearch", 1, 3, 7)["roomsearch_result"].Select(r => (string)r["photon_room_id"]));
			Assert.Equal(new[] { "room-1000004" }, Call("RoomSearch", 1, 4, 8)["roomsearch_result"].Select(r => (string)r["photon_room_id"]));
			Call("RoomCreate", "mine", 100101, 0, 0, 1);
			Call("RoomSetStyle", "mine", 3, 7);
			Assert.Single(Call("RoomSearch", 1, 3, 7)["roomsearch_result"]);
		}
	}

	/// <summary>
	/// The battle server's multi battle: only the host starts its room's battle, once; the steps are
	/// refused out of turn or phase and outside the room (the client retires on any error); the battle
	/// runs on the game's battle core to the win, whose result the members read; a member takes the
	/// room over only for itself; getReplay hands the others the last step of a kind.
	/// </summary>
	[Collection("DATAPOOL")]
	public class MultiBattleServerRulesTests : IDisposable
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly BattleMethods battle;
		readonly DatapoolSnapshot savedPool = new DatapoolSnapshot();

		public MultiBattleServerRulesTests()
		{
			battle = new BattleMethods(state);
			DATAPOOL.ROOT.safeupdateDP(new AppMethods(state).Table["staticdata/enumerate"](new RpcParams(new JArray())).ToObject<DATAPOOL>());
		}

		public void Dispose() => savedPool.Restore();

		JObject Call(string method, params object[] args) => battle.Table[method](new RpcParams(JArray.FromObject(args)));

		JObject TryCall(string method, params object[] args)
		{
			try { return Call(method, args); } catch (RpcError) { return null; }
		}

		[Fact]
		public void OnlyTheHostStartsAndEachStepWaitsForItsTurn()
		{
			Call("RoomCreate", "mine", 100301, 0, 0, 1003);
			Assert.Throws<RpcError>(() => Call("RoomStart", "room-1000002"));
			Assert.Throws<RpcError>(() => Call("actionPlayerHalf", "mine", 1, 0, 0));
			var start = Call("RoomStart", "mine")["battlelog"];
			Assert.Equal("mine", (string)start["room_id"]);
			Assert.Throws<RpcError>(() => Call("RoomStart", "mine"));
			Assert.Equal("The room could not be found.", (string)Call("RoomJoin", "mine", 0, "")["error"]?["message"]);
			Assert.Equal(start["timeline"].Count(), Call("getReplay", "mine", 0, "r").ToObject<DATAPOOL>().battlelog.timeline.Length);
			Assert.Throws<RpcError>(() => Call("getReplay", "mine", 0, "p"));
			Assert.Throws<RpcError>(() => Call("actionEnemyHalf", "mine"));
			Assert.Throws<RpcError>(() => Call("NextWave", "mine", 0));
			Assert.Throws<RpcError>(() => Call("Continue", "mine"));
			Assert.Throws<RpcError>(() => Call("getResultInfo", "mine"));
			Assert.Throws<RpcError>(() => Call("changeOwnerMe", "mine", "1000002"));
			Assert.Throws<RpcError>(() => Call("getCurrentState", "room-1000002"));
		}

		[Fact]
		public void TheRoomsBattleIsPlayedOnTheCoreToTheWin()
		{
			Call("RoomCreate", "mine", 100301, 0, 0, 1003);
			var log = Call("RoomStart", "mine")["battlelog"];
			JObject result = null;
			for (int step = 0; step < 200 && (result = TryCall("getResultInfo", "mine")) == null; step++)
			{
				var ai = Call("getCurrentState", "mine")["getAfter"]["nextguardian_ai"];
				var reply = (ai.Type == JTokenType.Null ? null : TryCall("actionPlayerHalf", "mine", (int)ai["ability_id"], (int)ai["enemy_index"], (int)ai["friend_index"])) ?? TryCall("actionEnemyHalf", "mine")
					?? TryCall("NextWave", "mine", (int)log["wavenum_internal"]) ?? Call("Continue", "mine");
				log = reply["battlelog"];
			}
			Assert.NotNull(result);
			Assert.True((int)result["battleresult"]["rewardgetcode"][0][0] > 0);
			Assert.Equal(2, (int)log["maxwave"]);
			Assert.Empty(Call("changeOwnerMe", "mine", "1000001"));
			Assert.All(Call("MemberDisconnect", "mine", new[] { "1000001" })["player_after"], g => Assert.Equal(0, (int)g["hp"]));
		}
	}
}

namespace Codex.Tests
{
	/// <summary>
	/// Two devices against one server stand-in: this process hosts a keyed room, a second game
	/// process (its own device) joins it by the key, each device's chat line shows on the other, and
	/// the host's kick sends the member out of the room.
	/// </summary>
	[Collection("DATAPOOL")]
	public class TwoDeviceMultiplayerJobTests : JobScene
	{
		[Fact]
		public void ASecondDeviceJoinsByTheKeyChatsAndIsKicked()
		{
			using var member = new OtherDevice(UnityEngine.HostProxy.Url);
			member.Type("wait 2", "tap startButton", "wait 8", "tap nextButton", "wait 2", "tap buttonCenter", "tap buttonCenter", "wait 1", "tap closeButton");
			var memberScreens = new string[2];
			var screens = PlayFromHome(Host(member, memberScreens));
			Assert.Null(stalled);
			string room = screens[1], chat = screens[2], kicked = screens[3];

			Assert.Contains("Cell1/partyInfomations/playerNameText: Alice", room);
			Assert.Contains("Cell3/partyInfomations/playerNameText: Player", room);
			Assert.Contains("Cell3/chatMessagePosition/chatWindowRes(Clone)/chatText: Hello!", chat);
			Assert.Contains("Cell1/chatMessagePosition/chatWindowRes(Clone)/chatText: Let's go!", memberScreens[0]);
			Assert.DoesNotContain("Cell3/partyInfomations/playerNameText", kicked);
			Assert.Contains("messageText: You have left the room.", memberScreens[1]);
		}

		/// <summary>What a wait of the script gave up on (the game's command reader ends the script quietly).</summary>
		static string stalled;

		/// <summary>The host's commands, the member's given between them as the host's screen asks.</summary>
		static IEnumerable<string> Host(OtherDevice member, string[] memberScreens)
		{
			foreach (string line in new[] { "tap closeButton", "tap StoryButton", "wait 3", "tap 1003Twin Ruins/button", "wait 3",
				"tap ButtonContainer/resTileLine1(Clone)/Tiles[2]/SelfButton", "wait 2", "tap passowrdButton", "wait 2", "tap sortieButton", "wait 3", "screen" })
				yield return line;
			string key = OwnOutput("passwordText: ([0-9]{5})");
			member.Type("tap MultiButton", "wait 3", "tap passowrdButton", "wait 2", "tap sortieButton", "wait 3");
			member.Type(key.Select(digit => "tap button" + digit).Append("tap okButton").Append("wait 5").Append("screen").ToArray());
			member.WaitFor("screen: MatchingReceptionScreen");
			yield return "wait 3";
			yield return "screen";
			member.Type("tap chatButton", "tap chatButtonRes(Clone)#1", "# chatted");
			member.WaitFor("> # chatted");
			yield return "wait 1";
			yield return "screen";
			yield return "tap chatButton";
			yield return "tap chatButtonRes(Clone)#2";
			member.WaitFor("acceptRPCmessage = 2");
			member.Type("screen");
			memberScreens[0] = member.WaitFor("Cell1/chatMessagePosition");
			foreach (string line in new[] { "hold Cell3 1", "wait 2", "tap kickButton", "wait 1" }) yield return line;
			// The host's last screen waits until the member has left and the host's relay poll has had time to bring that in.
			member.Type("wait 3", "screen");
			memberScreens[1] = member.WaitFor("You have left the room.");
			Thread.Sleep(1000);
			yield return "wait 3";
			yield return "screen";
		}

		/// <summary>Waits until this device's output so far holds the pattern; answers its first group.</summary>
		static string OwnOutput(string pattern)
		{
			for (int i = 0; i < 600; i++)
			{
				string text;
				try { text = UnityEngine.EngineCommands.Output.ToString(); } catch (InvalidOperationException) { text = ""; }
				var match = Regex.Match(text, pattern);
				if (match.Success) return match.Groups[1].Value;
				Thread.Sleep(100);
			}
			throw new TimeoutException(stalled = pattern);
		}

		/// <summary>A second device: the game in its own process with its own data folder, holding an account.</summary>
		sealed class OtherDevice : IDisposable
		{
			readonly Process process;
			readonly StringBuilder output = new StringBuilder();
			readonly string data = Path.Combine(Path.GetTempPath(), "codex-device-" + Guid.NewGuid().ToString("N"));

			public OtherDevice(string server)
			{
				Directory.CreateDirectory(Path.Combine(data, "persistent"));
				File.WriteAllText(Path.Combine(data, "persistent", "PlayerPrefs.json"),
					"{\"Ints\":{\"CREATE_UID\":1,\"tutorial_menu\":-1},\"Floats\":{},\"Strings\":{\"UUID\":\"second-device\"}}");
				var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
				foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", data }) start.ArgumentList.Add(arg);
				start.Environment["http_proxy"] = start.Environment["HTTP_PROXY"] = server;
				start.Environment["no_proxy"] = start.Environment["NO_PROXY"] = "";
				process = Process.Start(start);
				process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
				process.ErrorDataReceived += (_, e) => { };
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
			}

			string All { get { lock (output) return output.ToString(); } }

			/// <summary>What the last `screen` printed.</summary>
			public string Screen
			{
				get { lock (output) { string all = output.ToString(); return all.Substring(Math.Max(0, all.LastIndexOf("screen: ", StringComparison.Ordinal))); } }
			}

			public void Type(params string[] lines)
			{
				foreach (string line in lines) process.StandardInput.WriteLine(line);
				process.StandardInput.Flush();
			}

			/// <summary>Waits until the device has printed the text; answers its last screen.</summary>
			public string WaitFor(string text)
			{
				for (int i = 0; i < 900; i++)
				{
					lock (output) if (output.ToString().Contains(text)) return Screen;
					Thread.Sleep(100);
				}
				throw new TimeoutException(stalled = text + "\n" + All);
			}

			public void Dispose()
			{
				if (!process.HasExited) process.Kill(true);
				process.WaitForExit();
				Directory.Delete(data, true);
			}
		}
	}
}
