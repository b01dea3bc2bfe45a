using System.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The presents job: a new player at home opens the present box, takes the starter stones and
	/// then every other present; the stones are counted, the box is empty and the history tab lists them.
	/// </summary>
	[Collection("DATAPOOL")]
	public class PresentsJobTests : JobScene
	{
		[Fact]
		public void PlayerOpensPresentsFromHomeAndTheBoxEmptiesIntoTheHistory()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap PresentButton",
				"wait 3",
				"screen",
				"tap allItemGetButton",
				"wait 2",
				"screen",
				"tap closeButton",
				"tap presentHistoryButton",
				"wait 3",
				"screen");

			string before = screens[0], after = screens[1], history = screens[2];
			Assert.StartsWith("PresentScreen", before);
			Assert.Contains("presentCell(Clone)/presentName: Fire Stone x 2", before);

			Assert.StartsWith("PresentScreen\ndialogs: ReadMessageDialog", after);
			Assert.Contains("ItemCell(Clone)/rewardText: Fire Stone", after);
			Assert.Contains("PresentScreen(Clone)/NotGetItemNumText: 0", after);
			Assert.DoesNotContain("presentCell(Clone)", after);

			Assert.StartsWith("ReceiveHistoryScreen", history);
			Assert.Contains("presentCell(Clone)/presentName: Fire Stone x 2", history);
			Assert.Empty(DATAPOOL.ROOT.presentbox_enum.unread);
			Assert.Equal(5, DATAPOOL.ROOT.item_stone.Single(i => i.id == 1).num);
		}
	}
}
