/*
 * Exercises the server's gacha methods directly on a GameState loaded from the seeded data, with
 * no game client. xUnit builds a new instance per test, so each test starts from a fresh player.
 * Calls go through the method table by name, and refusals are caught as RpcError and compared by
 * message. Extra Gacha_title rows are cloned from row 1 with another consume_type to try
 * friend-point and daily draws.
 */
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// What a draw costs on the server (gacha/lottery): a ticket, coins (free ones first), friend
	/// points or the day's free draw; a draw the player cannot pay for, a second free draw on a day
	/// and a draw into a guardian box already over its size are refused and change nothing.
	/// </summary>
	public class GachaRulesTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		public GachaRulesTests()
		{
			app = new AppMethods(state);
		}

		/// <summary>
		/// Looks up the handler by name in AppMethods.Table and passes the arguments as one JSON
		/// array, as a client call would.
		/// </summary>
		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(new JArray(args)));

		string Refusal(string method, params object[] args) => Assert.Throws<RpcError>(() => Call(method, args)).Message;

		/// <summary>
		/// Free plus paid coins, so a refusal can be shown to leave the total untouched.
		/// </summary>
		int Coins => (int)state.Player["userdata"]["coin_free"] + (int)state.Player["userdata"]["coin_paid"];

		[Fact]
		public void ADrawTakesItsTicketCoinsOrFriendPointsAndIsRefusedWhenShort()
		{
			var reply = Call("gacha/lottery", 2);
			var item = (JObject)reply["gacha_lottery"]["main"].Single();
			Assert.Equal(4, (int)item["item_type"]);
			Assert.Contains(state.List("guardian"), g => (string)g["unique_id"] == (string)item["unique_id"]);
			Assert.Equal(0, (int)reply["item_ticket"].Single(t => (int)t["id"] == 1)["num"]);
			Assert.Equal("rc_not_enough_point", Refusal("gacha/lottery", 2));

			// Draw 1 costs 50 coins here: the 30 free coins go first, then 20 of the 40 paid,
			// leaving 0 free and 20 paid.
			state.Player["userdata"]["coin_free"] = 30;
			state.Player["userdata"]["coin_paid"] = 40;
			Call("gacha/lottery", 1);
			Assert.Equal(0, (int)state.Player["userdata"]["coin_free"]);
			Assert.Equal(20, (int)state.Player["userdata"]["coin_paid"]);
			Assert.Equal("rc_not_enough_point", Refusal("gacha/lottery", 1));
			Assert.Equal(20, Coins);

			var friendDraw = (JObject)state.Row("Gacha_title", 1).DeepClone();
			friendDraw["ID"] = 8;
			friendDraw["consume_type"] = 1;
			state.Table("Gacha_title")["8"] = friendDraw;
			// 60 points pay for one draw at 50 and leave 10, too few for a second.
			state.Player["userdata"]["friend_point"] = 60;
			Call("gacha/lottery", 8);
			Assert.Equal(10, (int)state.Player["userdata"]["friend_point"]);
			Assert.Equal("rc_not_enough_point", Refusal("gacha/lottery", 8));
			Assert.Equal(8, state.List("guardian").Count);
			// One backlog entry for each successful draw: ticket, coins and friend points.
			Assert.Equal(3, ((JArray)Call("gacha/backlog")["gacha_backlog"]).Count);
		}

		[Fact]
		public void TheFreeDrawIsOnceADayAndABoxOverItsSizeTakesNoDraw()
		{
			var daily = (JObject)state.Row("Gacha_title", 1).DeepClone();
			daily["ID"] = 9;
			daily["consume_type"] = 2;
			state.Table("Gacha_title")["9"] = daily;
			Assert.Equal(1, (int)Call("gacha/allowtoday")["allow_today_gacha"]);
			Call("gacha/lottery", 9);
			Assert.Equal(0, (int)Call("gacha/allowtoday")["allow_today_gacha"]);
			Assert.Equal("rc_already_received", Refusal("gacha/lottery", 9));
			Assert.Equal(100, Coins);

			// A negative extension shrinks the guardian box below what the player already holds,
			// so the draw is refused before any coin is taken.
			state.Player["userdata"]["ext_guardian"] = -47;
			Assert.Equal("rc_guardian_box_full", Refusal("gacha/lottery", 1));
			Assert.Equal(100, Coins);
		}
	}
}
