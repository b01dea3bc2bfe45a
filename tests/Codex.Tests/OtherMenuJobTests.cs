using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The other menu: from home the player renames themself on the records screen (the new name on
	/// home), reads a help topic and the glossary, opens the contact page (its tags from
	/// session/bridge/goodbye) and the credits, asks again for the account-link reward (taken at the
	/// first login), replays the day's login bonus and returns to the title, which opens the account
	/// transfer and resets the cache.
	/// </summary>
	[Collection("DATAPOOL")]
	public class OtherMenuJobTests : JobScene
	{
		[Fact]
		public void PlayerRenamesReadsHelpAndReturnsToTheTitle()
		{
			var screens = PlayFromHome(
				"tap closeButton", "tap OtherButton", "wait 2",
				"tap KosButton", "wait 1", "tap playerRenameBtn", "wait 1",
				"type newNameInput Bob", "tap decideButton", "wait 2", "screen",
				"tap close", "tap homeButton", "wait 3", "screen",
				"tap OtherButton", "wait 2", "tap helpButton", "wait 1",
				"tap otherHelpCell(Clone)/helpButton", "wait 1", "tap smallHelpCell(Clone)/helpButton", "screen",
				"back", "wait 1", "tap Term", "wait 1", "screen",
				"back", "wait 1", "tap Contact", "wait 2", "screen",
				"tap OtherContactDialog(Clone)/closeButton", "back", "wait 1",
				"tap creditButton", "wait 1", "screen",
				"back", "wait 1", "tap loginButton", "wait 2", "tap dailyButton", "wait 2", "screen",
				"tap BackButton", "wait 1", "back", "wait 1", "tap backUpButton", "wait 1", "tap okButton", "tap closeButton", "wait 1", "screen",
				"tap cancelButton", "wait 1", "tap ReturnTitleButton", "wait 4", "screen",
				"tap inheritingCodeButton", "wait 1", "screen", "tap closeButton", "wait 1",
				"tap replaceDataButton", "wait 1", "tap okButton", "wait 4", "screen");

			Assert.StartsWith("OtherResultsScreen\ndialogs: OtherPlayerRenameCompleteDialog", screens[0]);
			Assert.Contains("renameCompleteRes(Clone)/nameText: Bob", screens[0]);
			Assert.Contains("OtherResultsScreen(Clone)/battleCount: 0回", screens[0]);
			// The login's friend points, its trophy (First Login), the map reached and the seeded book.
			Assert.Contains("OtherResultsScreen(Clone)/friendPoint: 15フレンドポイント", screens[0]);
			Assert.Contains("OtherResultsScreen(Clone)/saikyouStage: ステージ1", screens[0]);
			Assert.Contains("OtherResultsScreen(Clone)/destination: Verdant Land", screens[0]);
			Assert.Contains("OtherResultsScreen(Clone)/registBook: 4体", screens[0]);
			Assert.Contains("HomeScreen(Clone)/PlayerName: Bob", screens[1]);
			Assert.StartsWith("OtherHelpDetailScreen", screens[2]);
			Assert.Contains("OtherHelpDetailScreen(Clone)/helpTitle: Options", screens[2]);
			Assert.Contains("smallHelpCell(Clone)/OpenObject/message: Volumes are set in the options.", screens[2]);
			Assert.StartsWith("OtherTermDialog", screens[3]);
			Assert.Contains("smallHelpCell(Clone)/helpTitle: Stamina", screens[3]);
			Assert.DoesNotContain("OpenObject/message", screens[3]);
			Assert.Contains("dialogs: OtherContactDialog", screens[4]);
			Assert.Equal("STANDIN01", DATAPOOL.ROOT.goodbye.nativeTagName);
			Assert.Contains("OtherCreditsScreen(Clone)/textAddArea/viewtext(Clone): Credits", screens[5]);
			Assert.StartsWith("OtherLoginScreen", screens[6]);
			Assert.Contains("LoginBonus(Clone)/dailyLogin/toDayText: 本日の報酬 Coin x10", screens[6]);
			Assert.Contains("ConnectionErrorDialog(Clone)/messageText: Already received.", screens[7]);
			Assert.StartsWith("TitleScreen", screens[8]);
			Assert.StartsWith("TitleScreen\ndialogs: InheritingCodeDialog", screens[9]);
			Assert.StartsWith("TitleScreen\ntexts:", screens[10]);
		}

		/// <summary>
		/// An empty name is never sent; a rename before the wait after the last one is refused by the
		/// server with its result code, and the name stays.
		/// </summary>
		[Fact]
		public void EmptyNameIsNotSentAndASecondRenameWaits()
		{
			var screens = PlayFromHome(
				"tap closeButton", "tap OtherButton", "wait 2",
				"tap KosButton", "wait 1", "tap playerRenameBtn", "wait 1",
				"tap decideButton", "wait 1", "screen",
				"type newNameInput Bob", "tap decideButton", "wait 2", "tap close",
				"tap playerRenameBtn", "wait 1", "type newNameInput Carol", "tap decideButton", "wait 2", "screen");

			Assert.StartsWith("OtherResultsScreen\ndialogs: OtherPlayerRenameDialog\n", screens[0]);
			Assert.Contains("ConnectionErrorDialog(Clone)/messageText: The name cannot be changed again yet.", screens[1]);
			Assert.Equal("Bob", DATAPOOL.ROOT.userdata.name);
			Assert.NotEqual(0, PlayerPrefsData.lastChangeNameTime);
		}

		/// <summary>A new account's first name starts no wait; a rename does, for Sd_define's cool time (else a day).</summary>
		[Fact]
		public void RenameWaitRunsFromTheLastRename()
		{
			var state = new GameState(JobScene.ServerData());
			var methods = new AppMethods(state).Table;
			state.Sid = "s";
			methods["session/createuserdata"](new RpcParams(new JArray("s")));
			methods["player/setname"](new RpcParams(new JArray("Alice")));
			methods["player/setname"](new RpcParams(new JArray("Bob")));
			var refused = Assert.Throws<RpcError>(() => methods["player/setname"](new RpcParams(new JArray("Carol"))));
			Assert.Equal("rc_changename_wait", refused.Message);
			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => methods["player/setname"](new RpcParams(new JArray("")))).Message);

			state.Player["userdata"]["name_stamp"] = state.Now - 86400;
			Assert.Equal("Carol", (string)methods["player/setname"](new RpcParams(new JArray("Carol")))["name"]);
		}

		/// <summary>The contact page's tags go only to the session's native token.</summary>
		[Fact]
		public void GoodbyeAnswersTheNativeTokensSession()
		{
			var state = new GameState(JobScene.ServerData());
			var methods = new AppMethods(state).Table;
			Assert.Equal("rc_session_error", Assert.Throws<RpcError>(() => methods["session/bridge/goodbye"](new RpcParams(new JArray("x", 0)))).Message);
			string token = (string)methods["session/bridge/nativetoken"](new RpcParams(new JArray()))["nativetoken"]["responseBody"]["nativeToken"];
			var goodbye = methods["session/bridge/goodbye"](new RpcParams(new JArray(token, 0)))["goodbye"];
			Assert.Equal("STANDIN01", (string)goodbye["nativeTagName"]);
			Assert.False(string.IsNullOrEmpty((string)goodbye["keyTagName"]));
		}
	}

	/// <summary>
	/// The counters the records screen, the trophies and the rankings read, each raised by the call
	/// whose action it counts, from the state that call changes.
	/// </summary>
	[Collection("DATAPOOL")]
	public class RecordCounterRulesTests : IDisposable
	{
		readonly DatapoolSnapshot savedPool = new DatapoolSnapshot();
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		public RecordCounterRulesTests()
		{
			app = new AppMethods(state);
			state.Sid = "sid";
		}

		public void Dispose() => savedPool.Restore();

		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(JArray.FromObject(args)));

		int Counter(JObject reply, string path) => (int)reply["userdata"]["counter"].SelectToken(path);

		[Fact]
		public void BattlesCountAtTheStartClearsAtTheWinAndEventAndHostedOnesApart()
		{
			DATAPOOL.ROOT.safeupdateDP(Call("staticdata/enumerate").ToObject<DATAPOOL>());
			state.Player["userdata"]["ap"]["current"] = 20;
			var start = Call("map/stagestart", 100101, "1000002");
			Assert.Equal((1, 0), (Counter(start, "btl.bt"), Counter(start, "btl.ct")));
			var won = Call("map/stagefinish", 100101, BattleJobTests.Win(start["battleinit"].ToObject<battlesysteminit_t>(), "1000001").rewardgetcode);
			Assert.Equal((1, 1, 0), (Counter(won, "btl.ct"), Counter(won, "btl.nc"), Counter(won, "btl.ec")));

			var festival = Call("map/stagestart", 200101, "1000002");
			Assert.Equal((2, 1), (Counter(festival, "btl.bt"), Counter(festival, "btl.eb")));
			var hosted = Call("fakeroom/quickstart", 100101, "1000004");
			Assert.Equal((3, 1), (Counter(hosted, "btl.bt"), Counter(hosted, "mlt.h")));
		}

		[Fact]
		public void LoginFriendPointsGuardiansGotAndTheBookCount()
		{
			Assert.Equal(4, (int)state.Player["userdata"]["counter"]["gd"]["dt"]);
			var login = Call("session/login", "sid");
			Assert.Equal(15, (int)login["helper_friendpoint_get"]["point"]);
			Assert.Equal((15, 15), (Counter(login, "tot.fp"), (int)login["userdata"]["friend_point"]));

			Call("guardian/realization", 1);
			Call("gacha/lottery", 2);
			var book = Call("guardian/upgrade", "gd0004");
			var ud = Call("guardian/enumerate");
			// Galeclaw II is new to the book; the materialized and drawn guardians' species were in it.
			Assert.Equal((1, 1, 5), (Counter(ud, "gd.rz"), Counter(ud, "gd.ug"), Counter(ud, "gd.dt")));
			Assert.Contains(5, state.Player["dictionary"]["have"].Select(b => (int)b));
		}

		[Fact]
		public void TheNewestMapEarnsItsTrophyCountedAlikeInBothRankings()
		{
			state.Player["quest_clear"]["otukai"] = new JArray(2);
			Assert.Equal(101, Counter(Call("guardian/enumerate"), "map.ls"));
			var seen = Call("map/setviewmap", "101,102");
			Assert.Equal((102, 1), (Counter(seen, "map.ls"), Counter(seen, "trp.stg")));

			var trophy = Call("ranking/trophy", 1, 0, 5, 5)["ranking_trophy"]["current"];
			var evt = Call("ranking/event", 1, 0, 5, 5)["ranking_event"]["current"];
			Assert.Equal(1, (int)trophy["self"][0]["point"]);
			Assert.Equal(1, (int)evt["self"][0]["mighty"]);
			// A seeded ranker is the other player of that uid: Sage, rank 5, Aquafin, 5 trophies.
			var sage = (JObject)evt["top"].Single(r => (string)r["uid"] == "1000003");
			Assert.Equal(("Sage", 5, 2, 5), ((string)sage["name"], (int)sage["p_rank"], (int)sage["gid"], (int)sage["mighty"]));
			Assert.Equal(5, (int)trophy["top"].Single(r => (string)r["uid"] == "1000003")["point"]);
		}
	}
}
