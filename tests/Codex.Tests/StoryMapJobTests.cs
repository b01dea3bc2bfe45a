using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The story-map job: from home to the world's first map, then to its first area's stage board,
	/// which lists the area's two stages with their stamina.
	/// </summary>
	[Collection("DATAPOOL")]
	public class StoryMapJobTests : JobScene
	{
		[Fact]
		public void PlayerGoesFromHomeToTheFirstAreasStageBoard()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap StoryButton",
				"wait 5",
				"screen",
				"tap 1001Green Plains/button",
				"wait 5",
				"screen");

			string map = screens[0], stages = screens[1];
			Assert.StartsWith("MapScreen", map);
			Assert.Contains("MapNameText: Verdant Land", map);
			Assert.Contains("1001Green Plains/AreaText: Green Plains", map);

			Assert.StartsWith("StageSelectScreen", stages);
			Assert.Contains("AreaName: Green Plains", stages);
			Assert.Contains("/Number: 1-1", stages);
			Assert.Contains("/Number: 1-2", stages);
			Assert.Contains("/Stamina: 5", stages);
		}
	}
}
