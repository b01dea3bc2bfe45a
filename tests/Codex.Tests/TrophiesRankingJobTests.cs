/*
 * Exercises trophies and rankings two ways: the job tests play taps from home through JobScene and
 * check the screen dumps, the DATAPOOL caches and the unlocked device achievements, while the
 * server tests call AppMethods' RPC table directly on a GameState built from
 * JobScene.ServerData(). The server side covers trophy completion from counters, ranking order
 * with ties, top and near slices, and refusal of malformed ranking parameters.
 */
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The trophies and ranking job: the museum lists the room's trophies and shows an earned one's
	/// detail (the first login earns it, and the home's achievement check unlocks the device's
	/// achievement); the ranking screen ranks the player among the seeded rankers, trophy and event.
	/// </summary>
	[Collection("DATAPOOL")]
	public class TrophiesRankingJobTests : JobScene
	{
		[Fact]
		public void PlayerOpensAnEarnedTrophysDetailInTheMuseum()
		{
			// Only the final "screen" command records a dump, so screens holds a single entry, the
			// museum with the detail dialog open.
			var screens = PlayFromHome(
				"tap closeButton",
				"tap TrophyButton",
				"wait 3",
				"tap TrophyMuseumScreen(Clone)/ViewContainer/TrophyList(Clone)/ListContainer/TrophyCell_1/selfButton",
				"wait 2",
				"screen");

			string detail = screens[0];
			Assert.StartsWith("TrophyMuseumScreen\ndialogs: TrophyDetailDialog", detail);
			Assert.Contains("ViewContainer/TrophyList(Clone)/ListContainer/TrophyCell_2/Number: No.00002", detail);
			Assert.Contains("TrophyDetailDialog(Clone)/Message: First Login", detail);
			// A nonzero complete marks trophy 1 as earned; trophy 2's zero means it is still
			// unearned.
			Assert.NotEqual(0, DATAPOOL.ROOT.trophy.Single(t => t.trophy_id == 1).complete);
			Assert.Equal(0, DATAPOOL.ROOT.trophy.Single(t => t.trophy_id == 2).complete);
			Assert.Contains("achievement_total_login_1", AndroidJavaObject.UnlockedAchievements);
			Assert.DoesNotContain("achievement_serial_login_7", AndroidJavaObject.UnlockedAchievements);
		}

		[Fact]
		public void PlayerSeesTheirRankNearOthersInTheTrophyAndEventRankings()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap RankingButton",
				"wait 3",
				"screen",
				"tap eventRankingButton",
				"wait 2",
				"screen");

			string trophy = screens[0], evt = screens[1];
			Assert.StartsWith("RankingScreen", trophy);
			Assert.Contains("RankingScreen(Clone)/titleText: Trophy Ranking", trophy);
			// IndexOf positions in the dump give the display order, so these three checks require
			// the order Sage, Rival, Alice, Nova.
			Assert.True(trophy.IndexOf("UserNameText: Sage") < trophy.IndexOf("UserNameText: Rival"));
			Assert.True(trophy.IndexOf("UserNameText: Rival") < trophy.IndexOf("UserNameText: Alice"));
			Assert.True(trophy.IndexOf("UserNameText: Alice") < trophy.IndexOf("UserNameText: Nova"));
			Assert.Contains("RankingScreen(Clone)/titleText: Plains Festival", evt);
			Assert.Contains("EventPointText: 1,200<size=24>pt</size>", evt);
			// The event ranking's trophy column is the player's trophy count, as the trophy ranking's points.
			Assert.Matches(@"UserNameText: Alice\n.*UserRankText: 2\n.*EventPointText: 0<size=24>pt</size>\n.*TrophyNumText: 1\n", evt);
			// The player's own row sits at rank 3, and its point value of 1 is the player's one
			// earned trophy.
			var me = DATAPOOL.ROOT.cacheTrophyRanking.current.self.Single();
			Assert.Equal(3, me.rank);
			Assert.Equal(1, me.point);
			Assert.Equal(3, DATAPOOL.ROOT.cacheEventRanking.current.near.Single(r => r.name == "Alice").rank);
		}

		[Fact]
		public void AnEventRankingThatChangedDropsBothCachesWithItsDialog()
		{
			// Opening the ranking screen first fills both ranking caches before the cached event
			// id is changed.
			PlayFromHome("tap closeButton", "tap RankingButton", "wait 3");
			// The cached event is not the one the server runs now.
			DATAPOOL.ROOT.cacheEventRanking.info.current_rid = 99;
			// Capturing EngineCommands output here means the check below reads only what the
			// following commands print.
			var output = new StringWriter();
			EngineCommands.Output = output;
			EngineCommands.RunCommands(new StringReader("tap eventRankingButton\nwait 2\nscreen"));

			Assert.Contains("dialogs: ConnectionErrorDialog", output.ToString());
			Assert.Null(DATAPOOL.ROOT.cacheEventRanking);
			Assert.Null(DATAPOOL.ROOT.cacheTrophyRanking);
		}
	}

	/// <summary>The server's trophy and ranking rules: goals reached from counters, ranks by points, slices, refusals.</summary>
	public class TrophiesRankingServerTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		/// <summary>
		/// xUnit creates a new instance for each test, so each test starts from its own GameState.
		/// </summary>
		public TrophiesRankingServerTests()
		{
			app = new AppMethods(state);
		}

		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(new JArray(args)));

		[Fact]
		public void ATrophyIsEarnedWhenItsCounterReachesTheGoalAndStaysEarned()
		{
			// counter is a live node inside the player JSON, so writing to it changes what
			// trophy/enumerate reads on the next call.
			var counter = state.Player["userdata"]["counter"]["map"];
			counter["ls"] = 101;
			Assert.Equal(0, (long)Call("trophy/enumerate")["trophy"].Single(t => (int)t["trophy_id"] == 2)["complete"]);
			counter["ls"] = 102;
			long earned = (long)Call("trophy/enumerate")["trophy"].Single(t => (int)t["trophy_id"] == 2)["complete"];
			// Dropping the counter to 0 checks that the completion value stays the same once the
			// trophy is earned.
			counter["ls"] = 0;

			Assert.NotEqual(0, earned);
			Assert.Equal(earned, (long)Call("trophy/enumerate")["trophy"].Single(t => (int)t["trophy_id"] == 2)["complete"]);
		}

		[Fact]
		public void RankingOrdersByPointsTiesShareARankAndSlicesFollowTheCounts()
		{
			// The player's 0 event points tie with Nova's: both third, after Sage (1200) and Rival (300).
			var near = (JObject)Call("ranking/event", 1, 2, 1, 0)["ranking_event"]["current"];
			// The same ranking is asked for with the second and third arguments swapped, and that
			// call returns the top slice instead of the near slice.
			var top = (JObject)Call("ranking/event", 1, 1, 2, 0)["ranking_event"]["current"];
			// Even with all-zero arguments the info still names event 1, but the self slice comes
			// back empty.
			var info = (JObject)Call("ranking/event", 0, 0, 0, 0)["ranking_event"];

			Assert.Equal(new[] { "Nova", "Player" }, near["near"].Select(r => (string)r["name"]));
			Assert.Equal(new[] { 3, 3 }, near["near"].Select(r => (int)r["rank"]));
			Assert.Empty(near["top"]);
			Assert.Equal(new[] { "Sage", "Rival" }, top["top"].Select(r => (string)r["name"]));
			Assert.Equal("Player", (string)top["self"][0]["name"]);
			Assert.Equal(1, (int)info["info"]["current_rid"]);
			Assert.Empty(info["current"]["self"]);
		}

		/// <summary>
		/// Each row is an argument list the trophy ranking must refuse with rc_param_error.
		/// </summary>
		[Theory]
		[InlineData(1, 2, 50)]
		[InlineData(3, 2, 50, 50)]
		[InlineData(1, 2, -1, 50)]
		public void RankingRefusesParamsOutsideItsForm(params object[] args)
		{
			var error = Assert.Throws<RpcError>(() => Call("ranking/trophy", args));
			Assert.Equal("rc_param_error", error.Message);
		}
	}
}
