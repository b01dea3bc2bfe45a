/*
 * Tests of the home hub. Most drive the client from home with a script and get back one screen
 * dump per "screen" command, in order. Commands registered through EngineCommands run at their
 * place in the script: some capture engine state ("listen", "look"), others change the player's
 * data mid-run ("yesterday", "tire") to stage a new day or low stamina before a pause or a claim.
 * The last test builds its own GameState and calls login and notice detail on the server directly.
 */
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The home hub: notice tabs and a notice's detail, the home character's talk, a banner's screen;
	/// the day's login bonus and what a pause of the app does to it and to the session.
	/// </summary>
	[Collection("DATAPOOL")]
	public class HomeJobTests : JobScene
	{
		[Fact]
		public void PlayerSwitchesNoticeTabsOpensADetailTalksToTheCharacterAndTapsABanner()
		{
			// Stays null unless "listen" runs; it then holds the clip names of every AudioSource
			// playing at that moment of the script.
			string[] heard = null;
			EngineCommands.Register("listen", _ => heard = Object.FindObjectsOfType<AudioSource>()
				.Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name).ToArray());
			string[] banners = null;
			// "look" runs first, so it sees the banners home shows on arrival: the sprite names of
			// Image objects named banner that have a sprite.
			EngineCommands.Register("look", _ => banners = Object.FindObjectsOfType<UnityEngine.UI.Image>()
				.Where(i => i.name == "banner" && i.sprite != null).Select(i => i.sprite.name).ToArray());
			var screens = PlayFromHome(
				"look",
				"tap maintenanceToggle",
				"screen",
				"tap NoticeCell(Clone)/detailButton",
				"screen",
				"tap backButton",
				"tap allToggle",
				"screen",
				"tap closeButton",
				"tap TapButton",
				"listen",
				"screen",
				"tap BannerObject(Clone)#1",
				"wait 2",
				"screen");

			// The five dumps are the maintenance tab, the notice detail, the all tab, the
			// character after its tap and the screen the banner opens.
			string maintenance = screens[0], detail = screens[1], all = screens[2], talk = screens[3], banner = screens[4];
			// The event notice's image came through the engine's request stand-in.
			Assert.Equal(new[] { "event_spring.png" }, banners);
			Assert.Contains("NoticeCell(Clone)/message: Maintenance on 4/1", maintenance);
			Assert.DoesNotContain("NoticeCell(Clone)/message: Welcome", maintenance);
			Assert.Contains("notice(Clone)/detailtime: 2016/03/20 00:00", detail);
			Assert.Contains("Servers are down", DATAPOOL.ROOT.information_detail_get.responseBody.infoBody);
			Assert.Contains("NoticeCell(Clone)/message: Welcome", all);
			Assert.Contains("NoticeCell(Clone)/message: Version 1.1", all);

			// The tap's message is typed out and its voice plays.
			Assert.Contains("HC_Controller/Name: Elder", talk);
			// Only the clip's prefix is checked.
			Assert.Contains(heard, name => name.StartsWith("adv_voice_10"));

			// The banner of the highest priority is the gacha's.
			Assert.StartsWith("GachaScreen", banner);
		}

		[Fact]
		public void APauseOfFourHoursAwayFromHomeFetchesTheLoginAndShowsANewDaysBonusAtHome()
		{
			// "yesterday" runs just before the pause, moving the stored bonus day back one so the
			// resume counts as a new day.
			EngineCommands.Register("yesterday", _ => Bonus()["day"] = (long)Bonus()["day"] - 1);
			// The first pause lasts 14400 seconds, four hours.
			var screens = PlayFromHome("tap closeButton", "tap PresentButton", "wait 2", "tap homeButton", "wait 3", "screen",
				"tap PresentButton", "wait 2", "yesterday", "pause 14400", "wait 8", "screen");

			// Home again the same day: no bonus.
			Assert.StartsWith("HomeScreen", screens[0]);
			Assert.DoesNotContain("LoginBonus(Clone)", screens[0]);
			string home = screens[1];
			Assert.StartsWith("HomeScreen", home);
			// The total login days go from 1 to 2.
			Assert.Contains("LoginBonus(Clone)/dailyLogin/totalLoginDayText: 2", home);
			Assert.Equal(2, (int)Bonus()["days"]);
		}

		[Fact]
		public void APauseSchedulesTheStaminaNoticeTillResumeAndOneOverTheSessionAgeGoesBackToTheTitle()
		{
			// Collects only log messages that start with "[device]".
			var device = new System.Collections.Generic.List<string>();
			Application.LogCallback log = (message, trace, type) => { if (message.StartsWith("[device]")) device.Add(message); };
			Application.logMessageReceived += log;
			// With stamina at 12 before the first pause, a full-recovery notification is
			// scheduled.
			EngineCommands.Register("tire", _ => DATAPOOL.ROOT.userdata.ap.current = 12);
			try
			{
				// The first pause lasts 7200 seconds (two hours); the second adds 46800
				// (thirteen), fifteen hours in all.
				var screens = PlayFromHome("tap closeButton", "tap PresentButton", "wait 2", "tire", "pause 7200", "screen", "pause 46800", "wait 5", "screen");

				// Under three hours nothing is fetched: the screen stays.
				Assert.StartsWith("PresentScreen", screens[0]);
				Assert.StartsWith("TitleScreen", screens[1]);
				Assert.Contains(device, m => m.StartsWith("[device] notification 1 at ") && m.EndsWith(": スタミナが全回復しました。"));
				Assert.Contains("[device] notification 1 cleared", device);
			}
			finally
			{
				// Unsubscribed so later tests don't feed this list.
				Application.logMessageReceived -= log;
			}
		}

		[Fact]
		public void TheHeaderFollowsCoinsFromPresentsAndSwapsTheStaminaTimesWhileStaminaIsLow()
		{
			EngineCommands.Register("tire", _ =>
			{
				Server.Player["userdata"]["ap"]["current"] = 12;
				// The stamp set to the server's now makes recovery count from this moment.
				Server.Player["ap_stamp"] = Server.Now;
			});
			var screens = PlayFromHome("tap closeButton", "tap PresentButton", "wait 2", "screen", "tire", "tap allItemGetButton", "wait 2",
				"screen", "tap StaminaTimeSwap", "screen", "tap StaminaTimeSwap", "screen");

			string before = screens[0], after = screens[1], next = screens[2], full = screens[3];
			Assert.Contains("status/HaveCoinNum: 100", before);
			// Coin x100, x50 and the day's x10 are in the box.
			Assert.Contains("status/HaveCoinNum: 260", after);
			Assert.Contains("status/CurrentStamina: 12", after);
			// Each tap on StaminaTimeSwap swaps which of the two times is shown; two taps bring
			// back the first.
			Assert.Contains("status/AtFull/NextStaminaTime: ", next);
			Assert.DoesNotContain("status/AtNext/AllStaminaTime", next);
			Assert.Contains("status/AtNext/AllStaminaTime: ", full);
			Assert.DoesNotContain("status/AtFull/NextStaminaTime", full);
		}

		/// <summary>
		/// The player's bonus entry under key "1" on the server the scripted tests play against.
		/// </summary>
		JObject Bonus() => (JObject)Server.Player["loginbonus"]["1"];

		[Fact]
		public void LoginGivesEachDaysBonusOnceAndTheNoticeDetailOnlyForAShownNotice()
		{
			var state = new GameState(JobScene.ServerData());
			var app = new AppMethods(state).Table;
			// The bridge login returns the session id that session/login takes.
			string sid = (string)app["session/bridge/bridgelogin"](Params("ns", 0))["sid"];

			var first = (JArray)app["session/login"](Params(sid))["loginbonus_get"];
			Assert.Equal(1, (int)first.Single()["days"]);
			Assert.Equal(10, (int)first.Single()["rewards"][0]["item_num"]);
			// A second login on the same day, even without a session id, gives no bonus.
			Assert.Empty((JArray)app["session/login"](Params())["loginbonus_get"]);

			// Last bonus yesterday, on the catalog's last day: the looping bonus starts again at day 1.
			var mine = (JObject)state.Player["loginbonus"]["1"];
			mine["day"] = (long)mine["day"] - 1;
			mine["days"] = 15;
			Assert.Equal(1, (int)((JArray)app["session/login"](Params(sid))["loginbonus_get"]).Single()["days"]);
			// Each of the two bonuses given left one present with cause_type 1 in the box.
			Assert.Equal(2, state.List("presentbox").Count(b => (int)b["cause_type"] == 1));

			Assert.Equal("Maintenance on 4/1", (string)app["info/detail"](Params(3))["information_detail_get"]["responseBody"]["infoTitle"]);
			// Notice 99 is not among those shown, so its detail is refused.
			var refused = Assert.Throws<RpcError>(() => app["info/detail"](Params(99)));
			Assert.Equal("rc_param_error", refused.Message);
		}

		/// <summary>
		/// Wraps the arguments in a JArray, in order.
		/// </summary>
		static RpcParams Params(params object[] items) => new RpcParams(new JArray(items));
	}
}
