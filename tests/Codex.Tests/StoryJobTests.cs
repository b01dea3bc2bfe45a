using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The story job: on the first map the player opens the map's treasure and the stage route's
	/// treasure, gives up a side quest, plays the wanderer's scene and picks a choice (the quest is
	/// accepted and its first errand cleared, which opens the second map), goes there from the world
	/// map, where the quest's last scene completes it with its rewards and a rank-up, which a tap closes;
	/// the clear opens Sky Town (map 120), which the world map reaches through the dive effect.
	/// </summary>
	[Collection("DATAPOOL")]
	public class StoryJobTests : JobScene
	{
		[Fact]
		public void PlayerOpensTreasuresGivesUpAQuestAndFollowsAStoryToTheSecondMap()
		{
			// Just below rank 4's total: the quest's exp raises the rank past 3.
			Server.Player["userdata"]["rank"] = 3;
			Server.Player["userdata"]["exp"] = 390;
			var screens = PlayFromHome(
				"tap closeButton", "tap StoryButton", "wait 5",
				"tap Old Chest", "wait 12", "screen",
				"tap 1001Green Plains/button", "wait 5",
				"tap ButtonContainer/resTileLine2(Clone)/Tiles[3]/SelfEventButton", "wait 6", "back", "wait 5",
				"tap QuestListButton", "wait 4",
				"tap sideQuestScrollView/questReceiveCell(Clone)/questDetailButton", "wait 3",
				"tap destroyButton", "wait 3", "screen",
				"tap buttonOk", "wait 3", "screen",
				"tap ScreenManager/CommonDialog(Clone)/buttonCenter", "wait 2", "tap backButton", "wait 3",
				"tap 2quest_order1_main/button", "wait 3", "tap TapEvent", "wait 3", "screen",
				"tap _select1", "wait 2", "tap TapEvent", "wait 10", "screen",
				"tap _selfButton", "wait 8", "screen",
				"tap TapEvent", "wait 8", "screen",
				"tap RankUpEffect(Clone)", "wait 6", "tap FinishButton", "wait 2", "screen",
				"tap _selfButton#3", "wait 4", "screen");

			string chest = screens[0], destroy = screens[1], givenUp = screens[2], choice = screens[3],
				world = screens[4], coast = screens[5], complete = screens[6], after = screens[7], town = screens[8];
			Assert.Contains("header/status/CurrentStamina: 6", chest);
			Assert.Contains("header/status/HaveCoinNum: 120", chest);
			// The opening has ended: the chest counts down to its respawn.
			Assert.Matches(@"Old Chest/RemainingTimeText: \d\d:\d\d\n", chest);
			Assert.Equal("宝箱が復活しました。", ApplicationManager.treasureNotificationList.Single(n => n.key == 10101).message);
			var map = DATAPOOL.ROOT.map.Single(m => m.map_id == 101);
			Assert.Equal(1, map.treasure.Single(t => t.id == 10101).try_num);
			Assert.Contains(10, map.area.Single(a => a.id == 1001).tid_clear);

			Assert.Contains("QuestDestroyDialog(Clone)/questTitle: Lost Satchel", destroy);
			Assert.Contains("QuestListScreen(Clone)/EmptyText: 受注中のクエストはありません", destroy);
			Assert.Contains("CommonDialog(Clone)/messageText: You gave up the quest.", givenUp);

			Assert.Contains("_select1/JalrarenText: Walk along", choice);
			Assert.Contains("_select2/JalrarenText: Not today", choice);
			Assert.StartsWith("WorldMapView", world);
			Assert.StartsWith("MapScreen", coast);
			Assert.Contains("MapNameText: Misty Coast", coast);
			Assert.Contains("MessageText: You came back. The fog is lifting.", coast);

			Assert.Contains("Complete(Clone)/questNamed: The Crossroads", complete);
			Assert.Contains("Complete(Clone)/expPointText: ランク経験値 +150", complete);
			Assert.Contains("RankUpEffect(Clone)/currRankText", complete);
			Assert.Contains("rankUpParamRes(Clone)/firstText: スキルポイント +1", complete);
			Assert.Contains("header/status/CurrentStamina: 26", complete);
			Assert.Contains("header/status/MaxStamina: /26", complete);
			Assert.Contains("header/status/HaveCoinNum: 200", complete);
			Assert.Contains("header/status/skillPointText: 2", complete);
			Assert.StartsWith("WorldMapView", after);
			Assert.DoesNotContain("RankUpEffect(Clone)", after);
			Assert.DoesNotContain("Complete(Clone)", after);
			Assert.Contains("header/status/CurrentRank: 4", after);
			Assert.Contains("header/status/RemainingExp: 10", after);
			Assert.Equal((4, 540), ((int)Server.Player["userdata"]["rank"], (int)Server.Player["userdata"]["exp"]));
			Assert.Contains("MapNameText: Sky Town", town);
			Assert.Equal("101,102,120", DATAPOOL.ROOT.userdata.view_map);
			// Sky Town is the newest map seen: Plains Walker (map.ls from 102) joins First Login.
			Assert.Equal((120, 2), (DATAPOOL.ROOT.userdata.counter.map.ls, DATAPOOL.ROOT.userdata.counter.trp.stg));
			Assert.Empty(DATAPOOL.ROOT.questReceives.quests);
			Assert.Contains(DATAPOOL.ROOT.questClearInfo.ClearQuestList(), q => q.ID == 2);
		}

		/// <summary>A player kept at rank 4 (after the story's rank-up) starts with the header's gauge to rank 5's total.</summary>
		[Fact]
		public void APlayerPastRankThreeStartsWithTheNextRanksGauge()
		{
			Server.Player["userdata"]["rank"] = 4;
			Server.Player["userdata"]["exp"] = 540;
			var home = PlayFromHome("tap closeButton", "tap StoryButton", "wait 5", "screen")[0];
			Assert.Contains("header/status/CurrentRank: 4", home);
			Assert.Contains("header/status/RemainingExp: 10", home);
		}
	}

	/// <summary>The server's story rules: quest progress by scenes, map opening, treasures and give-up.</summary>
	public class StoryRulesTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		AppMethods App => new AppMethods(state);

		JObject Call(string method, params object[] args) => App.Table[method](new RpcParams(new JArray(args)));

		string Refusal(string method, params object[] args) =>
			Assert.Throws<RpcError>(() => Call(method, args)).Message;

		[Fact]
		public void ScenesClearTheirErrandsAndTheLastCompletesTheQuestWithItsRewardAndRank()
		{
			Assert.Equal("rc_param_error", Refusal("quest/advfinish", 99, 2));
			Assert.Equal("rc_param_error", Refusal("quest/advfinish", 2, 2));
			Call("quest/order", 2);
			Assert.Null(Call("quest/advfinish", 3, 2)["quest_receive_change"]);

			var first = Call("quest/advfinish", 2, 2);
			Assert.Equal(new[] { 1, 1 }, first["quest_receive_change"][0]["otukai"].Select(o => (int)o["is_open"]));
			int coin = (int)state.Player["userdata"]["coin_free"], points = (int)state.Player["userdata"]["skill_point"];
			// At rank 4's total still rank 3 (as a table that ended at rank 4 left a player): the quest's 150
			// reaches rank 5's total too, and each row reached counts.
			state.Player["userdata"]["rank"] = 3;
			state.Player["userdata"]["exp"] = 400;

			var last = Call("quest/advfinish", 3, 2);
			Assert.Equal(new[] { 2 }, last["quest_receive_delete"].Select(q => (int)q));
			Assert.Contains(2, last["quest_clear"]["clear"].Select(q => (int)q));
			Assert.Equal(coin + 50, (int)last["userdata"]["coin_free"]);
			Assert.Equal("[{\"rank\":3,\"exp\":400},{\"rank\":5,\"exp\":550}]", last["userdata_changes"].ToString(Newtonsoft.Json.Formatting.None));
			// Each new rank's row: stamina refilled to its maximum, its skill point.
			Assert.Equal(28, (int)last["userdata"]["ap"]["current"]);
			Assert.Equal(28, (int)last["userdata"]["ap"]["maximum"]);
			Assert.Equal(points + 2, (int)last["userdata"]["skill_point"]);
		}

		[Fact]
		public void AMapNotYetOpenAndAQuestNotReceivedAreRefused()
		{
			Assert.Equal("rc_param_error", Refusal("map/setviewmap", "101,102"));
			Assert.Equal("rc_param_error", Refusal("quest/destruct", 2));
			Call("quest/destruct", 3);
			Assert.Equal("rc_param_error", Refusal("quest/destruct", 3));
		}

		[Fact]
		public void TreasuresOpenOnceUntilTheyRespawnAndCostStamina()
		{
			var opened = Call("map/treasurestart", 10101);
			Assert.Equal(6, (int)opened["userdata"]["ap"]["current"]);
			Assert.Equal("rc_param_error", Refusal("map/treasurestart", 10101));

			state.Player["userdata"]["ap"]["current"] = 1;
			((JArray)state.Player["map"][0]["treasure"]).Clear();
			Assert.Equal("rc_param_error", Refusal("map/treasurestart", 10101));

			Assert.Equal(30, (int)Call("map/stageroutetreasure", 1)["reward"][0]["num"]);
			Assert.Equal("rc_param_error", Refusal("map/stageroutetreasure", 1));
		}
	}
}
