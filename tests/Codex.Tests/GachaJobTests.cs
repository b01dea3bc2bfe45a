using System.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The gacha job: from home through the menu's gacha button, a draw paid with the player's one
	/// ticket runs through the production and the result to the drawn guardian's page, and the
	/// guardian list then holds it.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GachaJobTests : JobScene
	{
		[Fact]
		public void PlayerDrawsWithATicketAndFindsTheGuardianInTheList()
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
				"screen");

			Assert.StartsWith("GachaScreen", screens[screens.Length - 4]);
			Assert.Contains("GachaButtons[0]/Count: 1", screens[screens.Length - 4]);
			Assert.Contains("gachaComfirmDialog(Clone)/HaveNum: 1", screens[screens.Length - 3]);
			var drawn = DATAPOOL.ROOT.gacha_lottery.main.Single();
			var name = DATAPOOL.ROOT.Player_guardian[drawn.item_id.ToString()].name;
			string detail = screens[screens.Length - 2];
			Assert.StartsWith("GuardianDetailScreen", detail);
			Assert.Contains("GuardianDetailScreen(Clone)/name: " + name, detail);
			Assert.Contains("levelText: 1/", detail);
			Assert.Contains("GuardianNum: 4", screens[screens.Length - 1]);
			Assert.Contains(DATAPOOL.ROOT.guardian, g => g.unique_id == drawn.unique_id);
			Assert.Equal(0, DATAPOOL.ROOT.item_ticket.Single(t => t.id == 1).num);
		}
	}
}
