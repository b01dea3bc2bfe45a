using System.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The guardians job: from home through the menu's guardian button and the list to a guardian's
	/// detail, which shows its name and level; locking it there reaches the server and the data pool.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GuardianJobTests : JobScene
	{
		[Fact]
		public void PlayerOpensAGuardiansDetailFromTheListAndLocksIt()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap listButton",
				"wait 2",
				"tap Flamewing/selfButton",
				"wait 3",
				"screen",
				"tap lockIcon",
				"wait 2");

			string detail = screens[screens.Length - 1];
			Assert.StartsWith("GuardianDetailScreen", detail);
			Assert.Contains("GuardianDetailScreen(Clone)/name: Flamewing", detail);
			Assert.Contains("resStatusView(Clone)/levelText: 5/30", detail);
			Assert.Equal(1, DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0001").lock_flg);
		}
	}
}
