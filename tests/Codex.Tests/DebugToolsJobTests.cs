using System.Linq;
using Codex.Operation;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The debug tools of a debug client: SRDebugger's panel over SROptions (listing, the battle time
	/// scale, a scenario played), the debug canvas of the first scene (dummy data) and the test
	/// battle start from its inspector (test/battlestart, then the battle screen).
	/// </summary>
	[Collection("DATAPOOL")]
	public class DebugToolsJobTests : JobScene
	{
		[Fact]
		public void TesterSetsOptionsPlaysAScenarioAndStartsATestBattle()
		{
			CodexFlags.IS_DEBUG_MENU_USE = true;
			try
			{
				var screens = PlayFromHome(
					"tap closeButton", "screen", "options", "options set TimeScale 0.5",
					"options run PlayScenario", "wait 3", "screen", "tap TapEvent", "wait 3",
					"tap mkDummyButton", "wait 2",
					"inspect TestBattleStartProtocol stageId 100101", "inspect TestBattleStartProtocol helperGuardianId 1",
					"inspect TestBattleStartProtocol doBattle", "wait 20", "screen", "tap SkillButton0", "wait 15", "screen");

				Assert.StartsWith("HomeScreen", screens[0]);
				Assert.Contains("mkDummyButton", screens[0]);
				Assert.Contains("[Tutorial Debug]\n  SkipTutorial()\n  MenuTutorialReset()\n  IsMaskDebug = off", screens[0]);
				Assert.Contains("TimeScale = 0.5 (0.25..4)", screens[0]);
				Assert.Equal(0.5f, PlayerPrefsData.BattleTimeScale);
				Assert.Contains("AdventureScreen(Clone)/MessageText: A scene for the debug menu.", screens[1]);
				Assert.Equal(5 + Server.Table("Player_guardian").Count, Server.List("guardian").Count);
				Assert.StartsWith("Battle2DController", screens[2]);
				// The seeded player's last play is a single one: the battle runs with its party and commands.
				Assert.Contains("playerLayer/PlayerController3/Name: Flamewing", screens[2]);
				Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", screens[2]);
				Assert.Contains("SkillButton0", screens[2]);
				Assert.Contains("buttonLayer/turnPlayerNameText: Aquafin", screens[3]);
				Assert.Equal(100101, DATAPOOL.ROOT.battleinit.stage_id);
				Assert.Equal(100101, (int)Server.Player["battle"]["stage_id"]);
			}
			finally
			{
				CodexFlags.IS_DEBUG_MENU_USE = false;
			}
		}

		/// <summary>
		/// test/battlestart takes a stage of Stagelist and a helper of Player_guardian at a level up to
		/// its levelcap, spends no stamina and puts the deck's guardians before the helper;
		/// test/ensureuserdata opens the session under the sid it is given; test/mkdummy adds one
		/// guardian of each Player_guardian row.
		/// </summary>
		[Fact]
		public void TestMethodsComputeFromTheTables()
		{
			var state = new GameState(JobScene.ServerData());
			var methods = new AppMethods(state).Table;
			JObject Call(string method, params object[] args) => methods[method](new RpcParams(new JArray(args)));

			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => Call("test/battlestart", 10101001, 1, 30)).Message);
			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => Call("test/battlestart", 100101, 1, 31)).Message);
			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => Call("test/battlestart", 100101, 100, 30)).Message);
			int ap = (int)state.Userdata()["ap"]["current"];
			var guardians = (JArray)Call("test/battlestart", 100101, 2, 12)["battleinit"]["guardian"];
			Assert.Equal(new[] { "gd0001", "gd0002", "gd0003", "test_helper" }, guardians.Select(g => (string)g["_params"]["unique_id"]));
			Assert.Equal(12, (int)guardians[3]["_params"]["level"]);
			Assert.Equal(ap, (int)state.Userdata()["ap"]["current"]);

			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => Call("test/ensureuserdata", "")).Message);
			Assert.Equal("debug_autosession", (string)Call("test/ensureuserdata", "debug_autosession")["sid"]);
			Assert.NotNull(Call("session/login", "debug_autosession")["userdata"]);

			var made = (JArray)methods["test/mkdummy"](new RpcParams(new JArray()))["guardian"];
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, made.Skip(5).Select(g => (int)g["guardian_id"]));
		}
	}
}
