using System.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The gacha job: from home through the menu's gacha button, a draw paid with the player's one
	/// ticket runs through the production and the result to the drawn guardian's page, the guardian
	/// list then holds it, the draw history shows it and the rates dialog the group's rates.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GachaJobTests : JobScene
	{
		[Fact]
		public void PlayerDrawsWithATicketAndSeesTheGuardianTheHistoryAndTheRates()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap gachaButton",
				"wait 3",
				"screen",
				"tap GachaButtons[0]/SelfButton",
				"wait 2",
				"screen",
				"tap OkButton",
				"wait 10",
				"screen",
				"tap guardianButton",
				"wait 2",
				"tap listButton",
				"wait 2",
				"screen",
				"tap gachaButton",
				"wait 3",
				"tap GachaHistoryButton",
				"wait 2",
				"screen",
				"tap OkButton",
				"tap RatioButton",
				"wait 2",
				"screen");

			Assert.StartsWith("GachaScreen", screens[0]);
			Assert.Contains("GachaButtons[0]/Count: 1", screens[0]);
			Assert.Contains("gachaComfirmDialog(Clone)/HaveNum: 1", screens[1]);
			var drawn = DATAPOOL.ROOT.gacha_lottery.main.Single();
			var name = DATAPOOL.ROOT.Player_guardian[drawn.item_id.ToString()].name;
			Assert.StartsWith("GuardianDetailScreen", screens[2]);
			Assert.Contains("GuardianDetailScreen(Clone)/name: " + name, screens[2]);
			Assert.Contains("levelText: 1/", screens[2]);
			Assert.Contains("GuardianNum: 6", screens[3]);
			Assert.Contains("GachaItemCell(Clone)/name: " + name, screens[4]);
			Assert.Contains("GachaItemCell(Clone)/type: Ticket Summon", screens[4]);
			Assert.Contains("rarityBoxText: レアリティ別排出率 / ★5：0% / ★4：20% / ★3：80%", screens[5]);
			Assert.Contains(DATAPOOL.ROOT.guardian, g => g.unique_id == drawn.unique_id);
			Assert.Equal(0, DATAPOOL.ROOT.item_ticket.Single(t => t.id == 1).num);
		}

		/// <summary>
		/// The ten-draw takes the player's 100 coins: its result shows ten cells and its close button
		/// plays the way back to the top (the animator's second trigger), which shows 0 coins. A
		/// ten-draw then is short: the confirm dialog warns, OK opens the shortage dialog instead of
		/// drawing, and its Yes leads to the shop; the server is not asked again.
		/// </summary>
		[Fact]
		public void TheTenDrawReturnsToTheTopAndAnotherIsShortOfCoins()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap gachaButton",
				"wait 3",
				"tap GachaButtons[1]/SelfButton",
				"wait 2",
				"tap OkButton",
				"wait 20",
				"screen",
				"tap GachaResult/closeButton",
				"wait 5",
				"screen",
				"tap GachaButtons[1]/SelfButton",
				"wait 2",
				"screen",
				"tap OkButton",
				"wait 2",
				"screen",
				"tap YesButton",
				"wait 3",
				"screen");

			Assert.Equal(10, screens[0].Split(", detailButton#").Length - 1);
			Assert.StartsWith("GachaScreen", screens[1]);
			Assert.Contains("GachaScreen(Clone)/HaveCoin: 0", screens[1]);
			Assert.Contains("gachaComfirmDialog(Clone)/WarningText: コインが足りません", screens[2]);
			Assert.Contains("gachaComfirmDialog(Clone)/ConsumeNum: 100", screens[2]);
			Assert.Contains("YesButton", screens[3]);
			Assert.StartsWith("ShopScreen", screens[4]);
			Assert.Equal(10, DATAPOOL.ROOT.gacha_backlog.Length);
			Assert.Equal(15, DATAPOOL.ROOT.guardian.Count);
			Assert.Equal(0, UserData.Coin());
		}
	}
}
