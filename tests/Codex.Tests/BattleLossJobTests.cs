using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// A single battle lost by play: the event board's Festival 1 (its boss, the Harvest Golem,
	/// beats the seeded party in a few turns). The lost wave opens ContinueWindow; a continue
	/// spends 100 coins (map/singlecontinue) and the core revives the party; with fewer coins
	/// the window's OK is off and giving up ends the battle (map/stageretire) back on the board.
	/// </summary>
	[Collection("DATAPOOL")]
	public class BattleLossJobTests : JobScene
	{
		static readonly string[] ToFestivalBattle =
		{
			"tap closeButton", "tap EventButton", "wait 3", "tap SelfButton#1", "wait 3",
			"tap ButtonContainer/resTileLine1(Clone)/Tiles[2]/SelfButton#1", "wait 3", "tap singleButton", "wait 3",
			"tap helperSelectItem(Clone)#2", "wait 3", "tap startButton", "wait 8", "wait 20",
		};

		/// <summary>Attacks each turn until the party falls and the lost wave's window is up.</summary>
		static readonly string[] UntilLost = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 5).SelectMany(c => c).Concat(new[] { "wait 5", "screen" }).ToArray();

		[Fact]
		public void PlayerLosesContinuesForCoinsLosesAgainAndGivesUp()
		{
			var screens = PlayFromHome(ToFestivalBattle.Concat(UntilLost)
				.Concat(new[] { "tap OkButton", "wait 10", "screen" }).Concat(UntilLost)
				.Concat(new[] { "tap NoButton", "wait 10", "screen" }).ToArray());

			string lost = screens[0], continued = screens[1], lostAgain = screens[2], board = screens[3];
			Assert.Contains("dialogs: ContinueWindowController", lost);
			Assert.Contains("/HaveNum: 100", lost);
			Assert.Contains("OkButton", lost);
			Assert.StartsWith("Battle2DController", continued);
			Assert.DoesNotContain("ContinueWindowController", continued);
			Assert.Contains("SkillButton0", continued);
			Assert.Contains("dialogs: ContinueWindowController", lostAgain);
			Assert.Contains("/HaveNum: 0", lostAgain);
			Assert.DoesNotContain("OkButton", lostAgain);
			Assert.StartsWith("StageSelectScreen", board);
			Assert.Contains("AreaName: Plains Festival", board);
			Assert.Contains("HaveCoinNum: 0", board);
			Assert.Equal(0, DATAPOOL.ROOT.userdata.coin_free);
			Assert.Equal(0, (int)Server.Player["battle_resume"]["state"]);
		}

		/// <summary>A long press on a guardian's panel opens its detail (PlayerController's guardianDetailRes); close goes back to the turn.</summary>
		[Fact]
		public void PlayerHoldsAGuardiansPanelForItsDetail()
		{
			var screens = PlayFromHome(ToFestivalBattle.Concat(new[] {
				"hold PlayerController2 1", "wait 1", "screen", "tap closeButton", "wait 1", "screen",
			}).ToArray());

			Assert.Contains("dialogs: BattleGuardianDetailDialog", screens[0]);
			Assert.Contains("guardianDetailRes(Clone)/guardianName: Stonehorn", screens[0]);
			Assert.DoesNotContain("BattleGuardianDetailDialog", screens[1]);
			Assert.Contains("SkillButton0", screens[1]);
		}
	}

	/// <summary>
	/// The server's rules the lost battle rests on: an event board's first stage (no clear opens
	/// it) is open at its first try (a stage a clear opens stays closed: StageServerTests); a
	/// restart hands back the open battle's scenario, and there is nothing to restart without one.
	/// </summary>
	[Collection("DATAPOOL")]
	public class StageLossServerTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());

		JObject Call(string method, params object[] args) => new AppMethods(state).Table[method](new RpcParams(JArray.FromObject(args)));

		[Fact]
		public void AStageNoClearOpensStartsAndARestartHandsBackItsBattle()
		{
			Assert.Equal("rc_battle_not_open", Assert.Throws<RpcError>(() => Call("map/stagerestart")).Message);

			var init = Call("map/stagestart", 200101, "1000002")["battleinit"];
			var area = state.Player["map"].Single(m => (int)m["map_id"] == 201)["area"].Single(a => (int)a["id"] == 2001);
			Assert.Equal(1, (int)area["stage"].Single(s => (int)s["id"] == 200101)["try_num"]);
			Assert.Equal(new[] { 2001 }, init["waves_meta"].SelectMany(w => w["en"]).Select(e => (int)e));
			Assert.Equal(init.ToString(), Call("map/stagerestart")["battleinit"].ToString());
		}
	}
}
