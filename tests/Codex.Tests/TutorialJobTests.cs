/*
 * Drives the client through its tutorial with scripted taps, waits and typed text, then checks the
 * screen dumps and the server's player record. Each "screen" command adds one dump to the returned
 * array, in order, so the assertions index screens by how many "screen" commands came before.
 * Setting the server's tutorial_step before a run picks where the tutorial resumes. Reading it
 * afterwards checks what the client reported. The last test calls the server's method table
 * directly, with no client involved.
 */
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The tutorial: a new account plays it from its battle to home; a tutorial left after its battle resumes
	/// there at the next start and goes on through the walkthrough, the name and the story scenes,
	/// each step kept by the server; a menu's tutorial shows on its first visit only.
	/// </summary>
	[Collection("DATAPOOL")]
	public class TutorialJobTests : JobScene
	{
		/// <summary>
		/// Reads the step from the server's player record, so assertions check what the client
		/// reported rather than what it shows.
		/// </summary>
		int ServerStep => (int)Server.Player["userdata"]["tutorial_step"];

		/// <summary>
		/// A new device: the account starts at step 1, the tutorial's battle (stage 9999, the helper
		/// the server lends) is won by taps and goes straight to the map, then the walkthroughs, the
		/// name, the story scenes, the tutorial gacha and the map's walkthroughs lead home at step 100.
		/// </summary>
		[Fact]
		public void NewDevicePlaysTheTutorialFromItsBattleToHome()
		{
			// Counted before the run, so the tutorial gacha's one new guardian shows up as a
			// difference of one.
			int guardians = Server.Player["guardian"].Count();
			// Ten rounds of a skill tap followed by a wait of 15, flattened into one command list;
			// the battle must be won this way before the rest of the script can go on.
			var attacks = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 10).SelectMany(c => c);
			// Four "screen" commands, so screens holds the battle, the map after it, the scene
			// after naming, and home.
			var screens = Play(new[] { "wait 2", "tap startButton", "tap buttonAccept", "wait 30", "screen" }.Concat(attacks).Concat(new[] {
				"wait 8", "screen", "tap tapEvent", "tap tapEvent", "wait 2", "type inputField Robin", "tap decideButton", "wait 8",
				"tap TapEvent", "wait 5", "tap TapEvent", "wait 8", "tap TapEvent", "wait 10", "screen",
				"tap menuButton", "wait 2", "tap gachaButton", "wait 4", "tap GachaButtons[0]/SelfButton", "wait 3", "tap OkButton", "wait 12",
				"tap tapEvent", "wait 5", "tap TapEvent", "wait 5", "tap TapEvent", "wait 5", "tap tapEvent", "wait 3", "tap center", "wait 5", "screen",
			}).ToArray());

			Assert.StartsWith("Battle2DController", screens[0]);
			Assert.Contains("playerLayer/PlayerController3/Name: Galeclaw", screens[0]);
			Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", screens[0]);
			Assert.StartsWith("MapScreen", screens[1]);
			Assert.Contains("_guideWindow/message: You won your first battle!", screens[1]);
			// Confirms the battle that was played was the tutorial's stage 9999.
			Assert.Equal(9999, DATAPOOL.ROOT.battleinit.stage_id);
			Assert.Contains("message: Open the menu.", screens[2]);
			Assert.StartsWith("HomeScreen", screens[3]);
			Assert.Contains("PlayerName: Robin", screens[3]);
			Assert.Equal(guardians + 1, Server.Player["guardian"].Count());
			Assert.Equal(100, ServerStep);
		}

		[Fact]
		public void TutorialLeftAfterItsBattleResumesThereAndGoesOnAfterTheNextStart()
		{
			// Step 2 places the player just past the battle, and the UUID and flag set up the
			// device's identity, so the start resumes at the map rather than at the battle.
			Server.Player["userdata"]["tutorial_step"] = 2;
			PlayerPrefsData.CreateUUID();
			PlayerPrefsData.CreatedUID = true;
			var screens = Play(
				"wait 2", "tap startButton", "wait 8", "screen",
				"tap tapEvent", "tap tapEvent", "wait 2", "screen",
				"type inputField Robin", "tap decideButton", "wait 5", "screen",
				"tap TapEvent", "wait 5", "tap TapEvent", "wait 5", "screen");

			Assert.Contains("_guideWindow/message: You won your first battle!", screens[0]);
			Assert.Contains("dialogs: PlayerNameInputDialog", screens[1]);
			Assert.Contains("MessageText: You fought well.", screens[2]);
			Assert.Contains("MessageText: To grow stronger", screens[3]);
			Assert.Equal("Robin", (string)Server.Player["userdata"]["name"]);
			// Naming and the two story scenes leave the server at step 6.
			Assert.Equal(6, ServerStep);

			// Restarts the engine loop, so the second Play is a fresh start against the same
			// server state. It must resume at the same scene without moving the step.
			EngineLoop.Reset();
			var again = Play("wait 2", "tap startButton", "wait 8", "screen");
			Assert.Contains("MessageText: To grow stronger", again[0]);
			Assert.Equal(6, ServerStep);
		}

		[Fact]
		public void TheTutorialGachaTheStoryAndTheMapStepsEndAtHome()
		{
			// Step 7 resumes on the map at the hint to open the menu, which leads into the
			// tutorial gacha.
			Server.Player["userdata"]["tutorial_step"] = 7;
			int guardians = Server.Player["guardian"].Count();
			PlayerPrefsData.CreateUUID();
			PlayerPrefsData.CreatedUID = true;
			var screens = Play(
				"wait 2", "tap startButton", "wait 10", "screen", "tap menuButton", "wait 2", "tap gachaButton", "wait 4",
				"tap GachaButtons[0]/SelfButton", "wait 3", "screen", "tap OkButton", "wait 12", "tap tapEvent", "wait 5", "screen",
				"tap TapEvent", "wait 5", "tap TapEvent", "wait 5", "screen", "tap tapEvent", "wait 3", "screen",
				"tap center", "wait 5", "screen");

			Assert.StartsWith("MapScreen", screens[0]);
			Assert.Contains("message: Open the menu.", screens[0]);
			Assert.Contains("dialogs: GachaComfirmDialog", screens[1]);
			Assert.Contains("gachaComfirmDialog(Clone)/commentText: チケットでガーディアンを召喚しよう！", screens[1]);
			Assert.Contains("MessageText: A new guardian answered your call.", screens[2]);
			Assert.Equal(guardians + 1, Server.Player["guardian"].Count());
			Assert.Contains("message: This is the map.", screens[3]);
			Assert.Contains("message: That is all. Now head home.", screens[4]);
			Assert.StartsWith("HomeScreen", screens[5]);
			Assert.Equal(100, ServerStep);
		}

		[Fact]
		public void MenuTutorialShowsOnTheFirstVisitOnly()
		{
			// Zero clears every menu-tutorial flag, so the guardian detail screen counts as a
			// first visit.
			PlayerPrefsData.TutorialMenu = 0;
			var screens = PlayFromHome(
				"tap closeButton", "tap guardianButton", "wait 2", "tap listButton", "wait 2",
				"tap Flamewing/selfButton", "wait 3", "screen", "tap tapEvent", "back", "wait 2",
				"tap Flamewing/selfButton", "wait 3", "screen");

			Assert.Contains("message: Here are a guardian's stats", screens[0]);
			Assert.DoesNotContain("_guideWindow", screens[1]);
			Assert.StartsWith("GuardianDetailScreen", screens[1]);
			// ANDing with menu_scene19's bit keeps only that bit. The result equals the bit only
			// if the first visit set it.
			Assert.Equal((int)TutorialMenu.menu_scene19, PlayerPrefsData.TutorialMenu & (int)TutorialMenu.menu_scene19);
		}

		[Fact]
		public void ServerKeepsTheReportedStepAndRefusesNone()
		{
			var state = new GameState(JobScene.ServerData());
			var methods = new AppMethods(state).Table;
			// The JArray holds positional arguments; the single 7 is both stored and echoed in the
			// reply's userdata.
			var reply = methods["player/settutorialstep"](new RpcParams(new JArray(7)));
			Assert.Equal(7, (int)reply["userdata"]["tutorial_step"]);
			Assert.Equal(7, (int)state.Player["userdata"]["tutorial_step"]);
			// An empty argument list throws RpcError with rc_param_error.
			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => methods["player/settutorialstep"](new RpcParams(new JArray()))).Message);
		}
	}
}
