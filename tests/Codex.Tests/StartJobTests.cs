using Xunit;

namespace Codex.Tests
{
	/// <summary>The start job: a device that holds the account taps through boot and title to the home screen.</summary>
	[Collection("DATAPOOL")]
	public class StartJobTests : JobScene
	{
		[Fact]
		public void AccountTapsThroughTheTitleAndSeesHomeWithItsName()
		{
			var screens = PlayFromHome("screen");
			string home = screens[screens.Length - 1];
			Assert.StartsWith("HomeScreen", home);
			Assert.Contains("HomeScreen(Clone)/PlayerName: Alice", home);
			Assert.Contains("PresentButton/Badge: ", home);
			Assert.Equal("Alice", DATAPOOL.ROOT.userdata.name);
		}
	}
}
