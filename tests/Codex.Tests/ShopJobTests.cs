/*
 * Plays the shop from home with scripted taps and reads the screen dumps in order. Purchase tests
 * fill the shared AndroidJavaObject answer table so the store reports a paid or still-owned
 * purchase, then restore it in finally, since the unpaid flow in the first test relies on the
 * default answers. ShopServerTests skip the UI and call the server methods on a fresh GameState,
 * checking coin spending, the monthly cap by age, and the commit and buy-limit rules.
 */
using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The shop job: a new player opens the coin shop, registers a birth month (January fifteen years
	/// ago: a minor, so the guardian's consent is asked and the cap shown), tries a purchase that the
	/// store leaves unpaid, then refills stamina and extends both boxes with coins.
	/// </summary>
	[Collection("DATAPOOL")]
	public class ShopJobTests : JobScene
	{
		[Fact]
		public void PlayerRegistersABirthMonthAPurchaseEndsUnpaidAndCoinsBuyStaminaAndBoxes()
		{
			// The year set is this year minus 15. With the January month asserted below, the
			// registered player is 15, which is why consent is asked and a cap is shown.
			var screens = PlayFromHome(
				"tap closeButton", "tap shopButton", "wait 3",
				"tap CoinButton", "wait 2", "set yearSelect " + (DateTime.Now.Year - 15),
				"tap registerButton", "wait 1", "tap okButton", "wait 3",
				"screen",
				"tap buttonRight", "wait 4",
				"screen",
				"tap Coin/PurchaseButton", "wait 4",
				"screen",
				"tap buttonCenter", "tap shopButton", "wait 3",
				"tap StaminaButton", "wait 1", "tap DecideButton", "wait 3",
				"screen",
				"tap buttonCenter", "tap BoxButton", "wait 2", "tap RightButton", "wait 3", "tap closeButton", "tap LeftButton",
				"tap GearButton", "wait 2", "tap RightButton", "wait 3",
				"screen");

			// Five "screen" steps, so five dumps in script order.
			string consent = screens[0], coinShop = screens[1], unpaid = screens[2], refilled = screens[3], boxes = screens[4];
			Assert.Equal((DateTime.Now.Year - 15) + "-01", DATAPOOL.ROOT.people_get.birthYearMonth);
			Assert.Contains("messageText: Players under 20 need a guardian's consent", consent);

			Assert.StartsWith("CoinSaleScreen", coinShop);
			// A 15-year-old has a 5,000 cap, and nothing is spent yet.
			Assert.Contains("MaximumPriceText: ￥0/上限額￥5,000", coinShop);
			Assert.Contains("Container/Starter pack/NameText: Starter pack", coinShop);

			Assert.Contains("messageText: The purchase was not completed.", unpaid);
			// An unpaid purchase adds nothing to this month's charge and records no shop use
			// limit.
			Assert.Equal(0, DATAPOOL.ROOT.people_get.chargeMoneyThisMonth);
			Assert.Empty(DATAPOOL.ROOT.uselimit.shop);

			Assert.Contains("messageText: Your stamina has been refilled.", refilled);
			Assert.Contains("ShopScreen(Clone)/CoinNumText: 50", refilled);
			Assert.Contains("ShopScreen(Clone)/CurrentStamina: 22", refilled);

			Assert.StartsWith("ShopScreen\ndialogs: GearBoxUpgradeDialog", boxes);
			Assert.Contains("resDialog(Clone)/AfterText: 5/<color=#EA9C00FF>55</color>", boxes);
			Assert.Contains("ShopScreen(Clone)/CoinNumText: 10", boxes);
			Assert.Equal(5, DATAPOOL.ROOT.userdata.ext_guardian);
			Assert.Equal(5, DATAPOOL.ROOT.userdata.ext_gear);
		}

		[Fact]
		public void APurchaseTheStoreAnswersPaidIsCommittedAndShowsThePack()
		{
			// Request code 0 and purchaseState 0 make the store answer the starter pack as paid,
			// with a signature the commit needs.
			var answers = UnityEngine.AndroidJavaObject.Answers;
			answers["GetRequestCode"] = 0;
			answers["GetPurchase"] = "{\"productId\":\"pack_starter\",\"purchaseState\":0}";
			answers["GetSignature"] = "signed by the test";
			try
			{
				// An age of 30 leaves no monthly cap in the way.
				var screens = PlayFromHome(
					"tap closeButton", "tap shopButton", "wait 3",
					"tap CoinButton", "wait 2", "set yearSelect " + (DateTime.Now.Year - 30),
					"tap registerButton", "wait 1", "tap okButton", "wait 4",
					"tap Starter pack/PurchaseButton", "wait 5",
					"screen");

				Assert.StartsWith("CoinSaleScreen\ndialogs: PackPurchaseResultDialog", screens[0]);
				Assert.Contains("PackPurchaseResultDialog(Clone)/Message: You got the starter pack.", screens[0]);
				Assert.DoesNotContain("Starter pack/NameText", screens[0]);
				// The pack's price of 480 is counted toward this month.
				Assert.Equal(480, DATAPOOL.ROOT.people_get.chargeMoneyThisMonth);
			}
			finally
			{
				answers["GetRequestCode"] = 3;
				answers.Remove("GetPurchase");
				answers.Remove("GetSignature");
			}
		}

		[Fact]
		public void HomeRetriesAPurchaseTheDeviceStillOwnsAndCommitsIt()
		{
			var answers = UnityEngine.AndroidJavaObject.Answers;
			// These answers make the device report an owned coin_100 purchase; going home retries
			// and commits it.
			answers["AlreadyOwnedInfo"] = true;
			answers["GetPurchaseProductId"] = "coin_100";
			answers["GetRequestCode"] = 0;
			answers["GetPurchase"] = "{\"productId\":\"coin_100\",\"purchaseState\":0}";
			answers["GetSignature"] = "signed by the test";
			try
			{
				var screens = PlayFromHome("tap closeButton", "tap guardianButton", "wait 3", "screen");

				Assert.Contains("header/status/HaveCoinNum: 200", screens[0]);
				// The retry flow removes the owned flag itself once it has committed.
				Assert.False(answers.ContainsKey("AlreadyOwnedInfo"));
			}
			finally
			{
				answers["GetRequestCode"] = 3;
				foreach (var name in new[] { "AlreadyOwnedInfo", "GetPurchaseProductId", "GetPurchase", "GetSignature" }) answers.Remove(name);
			}
		}

		[Fact]
		public void ARefillWithTooFewCoinsShowsTheShortageAndSpendsNothing()
		{
			var screens = PlayFromHome(
				"tap closeButton", "tap shopButton", "wait 3",
				"tap BoxButton", "wait 2", "tap RightButton", "wait 3", "tap closeButton", "tap LeftButton",
				"tap BoxButton", "wait 2", "tap RightButton", "wait 3", "tap closeButton", "tap LeftButton",
				"tap BoxButton", "wait 2", "tap RightButton", "wait 3", "tap closeButton", "tap LeftButton",
				"tap StaminaButton", "wait 1", "tap DecideButton", "wait 2",
				"screen");

			Assert.Contains("dialogs: ShortageItemDialog", screens[0]);
			Assert.Contains("ShopScreen(Clone)/CoinNumText: 40", screens[0]);
			// The refused refill leaves stamina at 8 and the coins at 40.
			Assert.Equal(8, DATAPOOL.ROOT.userdata.ap.current);
		}
	}

	/// <summary>The server's shop rules: coins paid for a function item, the monthly cap by age, the buy limit, the commit.</summary>
	public class ShopServerTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		public ShopServerTests()
		{
			app = new AppMethods(state);
		}

		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(new JArray(args)));

		string Refused(string method, params object[] args) => Assert.Throws<RpcError>(() => Call(method, args)).Message;

		[Fact]
		public void CoinsArePaidFreeFirstAndRefusedWhenShortOrWhenNothingIsLeftToFill()
		{
			var ud = state.Player["userdata"];
			ud["coin_free"] = 30;
			ud["coin_paid"] = 40;
			// Free coins go first: item 11 costs 50, so the 30 free coins are used up and 20 of
			// the 40 paid coins follow, leaving 20 paid.
			var after = Call("shop/coin_use", 11)["userdata"];
			Assert.Equal(0, (int)after["coin_free"]);
			Assert.Equal(20, (int)after["coin_paid"]);
			Assert.Equal((int)after["ap"]["maximum"], (int)after["ap"]["current"]);

			ud["ap"]["current"] = 1;
			// Stamina is low again, but 20 coins are fewer than the 50 the refill needs.
			Assert.Equal("rc_coin_shortage", Refused("shop/coin_use", 11));
			ud["ext_gear"] = 450;
			// With ext_gear already at 450 there is nothing left to extend, so it is refused
			// before any coins are taken.
			Assert.Equal("rc_param_error", Refused("shop/coin_use", 13));
			Assert.Equal(20, (int)ud["coin_paid"]);
		}

		[Theory]
		[InlineData(15, 4600, "rc_purchase_limit")]
		[InlineData(17, 4500, null)]
		[InlineData(17, 29900, "rc_purchase_limit")]
		[InlineData(20, 29900, null)]
		public void APurchaseStartsOnlyWithinTheMonthlyCapOfTheRegisteredAge(int age, int spent, string refusal)
		{
			// Subtracting an extra month puts the birthday in the past, so the age read is exactly
			// age.
			state.Player["people_get"]["birthYearMonth"] = DateTime.UtcNow.AddYears(-age).AddMonths(-1).ToString("yyyy-MM");
			state.Player["people_get"]["chargeMoneyThisMonth"] = spent;
			// The arguments are a price of 480 and the product id pack_starter. Worked through the
			// cases: 4600+480=5080 is over the 5,000 cap, 4500+480=4980 starts, 29900+480=30380 is
			// refused at 17, and at 20 there is no cap.
			object[] start = { 480, 0, "", "pack_starter", "" };
			if (refusal == null) Assert.NotNull(Call("shop/purchase_start", start)["bridgeTransId"]);
			else Assert.Equal(refusal, Refused("shop/purchase_start", start));
		}

		[Fact]
		public void ACommitNeedsTheStartedProductsReceiptGivesThePackOnceAndCountsTheBuyLimit()
		{
			int trans = (int)Call("shop/purchase_start", 480, 0, "", "pack_starter", "")["bridgeTransId"];
			// A receipt is Base64 of a JSON object carrying only the product id.
			string Receipt(string product) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"productId\":\"" + product + "\"}"));

			// A receipt for a different product than the one started is refused, and so is an
			// empty signature on the next line.
			Assert.Equal("rc_purchase_param_error", Refused("shop/purchase_commit", trans, null, null, Receipt("coin_100"), "sig"));
			Assert.Equal("rc_purchase_param_error", Refused("shop/purchase_commit", trans, null, null, Receipt("pack_starter"), ""));
			var result = Call("shop/purchase_commit", trans, null, null, Receipt("pack_starter"), "sig");

			Assert.Equal(300, (int)result["userdata"]["coin_paid"]);
			Assert.Equal(480, (int)result["people_get"]["chargeMoneyThisMonth"]);
			Assert.Equal(8, (int)state.Player["item_stone"].Single(i => (int)i["id"] == 1)["num"]);
			// The same transaction cannot be committed twice, and the pack's buy limit of one now
			// blocks a new start.
			Assert.Equal("rc_purchase_already_committed", Refused("shop/purchase_commit", trans, null, null, Receipt("pack_starter"), "sig"));
			Assert.Equal("rc_buylimit", Refused("shop/purchase_start", 480, 0, "", "pack_starter", ""));
		}
	}
}
