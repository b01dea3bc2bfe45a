using System;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The events job: from home to the event list (only the event open now, with the event ranking),
	/// its schedule (a reminder for the event that starts within the hour), its stage board and its
	/// detail page.
	/// </summary>
	[Collection("DATAPOOL")]
	public class EventsJobTests : JobScene
	{
		[Fact]
		public void PlayerSeesTheOpenEventSetsAReminderAndReachesItsStageBoard()
		{
			// Moonlit Trial's one window starts in an hour, whatever the time of day.
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Server.Table("Timemanagement")["3"] = new JObject { ["ID"] = 3, ["tm_begin"] = new JArray(now + 3600), ["tm_end"] = new JArray(now + 7200), ["week_cycle"] = 0 };

			var screens = PlayFromHome(
				"tap closeButton", "tap EventButton", "wait 3", "screen",
				"tap scaduleButton", "wait 3", "screen", "tap checkButton", "tap tomorrowTab", "screen",
				"back", "wait 3", "tap SelfButton", "wait 3", "screen",
				"back", "wait 3", "tap EventDetailButton", "wait 2", "screen");

			string list = screens[0], schedule = screens[1], tomorrow = screens[2], board = screens[3], detail = screens[4];
			Assert.StartsWith("EventSelectScreen", list);
			Assert.Contains("EventSelectItem(Clone)/EventName: Plains Festival", list);
			Assert.DoesNotContain("Spring Festival", list);
			Assert.DoesNotContain("Moonlit Trial", list);
			Assert.Equal(1, DATAPOOL.ROOT.cacheEventRanking.info.current_rid);

			Assert.StartsWith("EventscheduleScreen", schedule);
			Assert.Contains("ToDay/ToDayContainer/EventTimeCell(Clone)/eventName: Plains Festival", schedule);
			Assert.Contains("ToDay/ToDayContainer/EventTimeCell(Clone)/eventName: Moonlit Trial", schedule);
			Assert.Contains("Tomorrow/TomorrowContainer/EventTimeCell(Clone)/eventName: Plains Festival", tomorrow);
			Assert.DoesNotContain("ToDayContainer", tomorrow);
			// The reminder is kept and, once the game ends, handed to the device.
			Assert.Equal("Moonlit TrialStart!!", ApplicationManager.localNotificationList.Single(n => n.key == 200301).message);
			Assert.Equal("Moonlit TrialStart!!", AndroidJavaObject.Notifications[200301]);

			Assert.StartsWith("StageSelectScreen", board);
			Assert.Contains("AreaName: Plains Festival", board);
			Assert.Contains("MapName: Festival Grounds", board);
			Assert.Contains("/Number: 1-2", board);
			Assert.Contains("/Stamina: 8", board);
			Assert.Matches(@"/TimeLeft: 残り\d+日\n", board);

			// EVENT_DETAIL_URL is never set, so the page named by ev_html cannot be fetched.
			Assert.Contains("dialogs: EventDetailWebviewDialog, ConnectionErrorDialog", detail);
		}

		[Fact]
		public void TheMenusMultiplayerButtonOnTheEventListOpensTheMultiplayerEntry()
		{
			var screens = PlayFromHome("tap closeButton", "tap EventButton", "wait 3", "tap multiButton", "wait 3", "screen");

			Assert.StartsWith("MatchingSearchSettingSccreen", screens[0]);
		}

		[Fact]
		public void AnEventWhoseEndTheServerTimeHasPassedOpensNoStageBoard()
		{
			PlayFromHome("tap closeButton", "tap EventButton", "wait 3");
			// The server's last reply came after Plains Festival's end.
			DATAPOOL.ROOT.userdata.ap.nowtime = 1893510000;
			var output = new StringWriter();
			EngineCommands.Output = output;
			EngineCommands.RunCommands(new StringReader("tap SelfButton\nwait 2\nscreen"));

			string screen = output.ToString().Split("screen: ")[1];
			Assert.StartsWith("EventSelectScreen", screen);
			Assert.Contains("This event has ended.", screen);
		}
	}

	/// <summary>The server's event windows: a week-cycled window is handed out as this week's.</summary>
	public class EventsServerTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		public EventsServerTests()
		{
			app = new AppMethods(state);
		}

		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(new JArray(args)));

		[Fact]
		public void WeekCycledWindowsMoveOnByWholeWeeksUntilTheyEndAfterNowOthersStay()
		{
			var tm = (JObject)Call("staticdata/enumerate", "Timemanagement")["Timemanagement"];
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var seed = state.Table("Timemanagement");

			var begins = tm["3"]["tm_begin"].Select(t => (long)t).ToList();
			var ends = tm["3"]["tm_end"].Select(t => (long)t).ToList();
			Assert.All(ends, end => Assert.InRange(end, now, now + 7 * 86400));
			for (int i = 0; i < begins.Count; i++)
			{
				Assert.Equal(0, (begins[i] - (long)seed["3"]["tm_begin"][i]) % (7 * 86400));
				Assert.Equal(7200, ends[i] - begins[i]);
			}
			Assert.Equal(seed["2"].ToString(), tm["2"].ToString());
		}
	}
}
