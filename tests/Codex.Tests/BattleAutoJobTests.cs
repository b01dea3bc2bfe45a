using System.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The single battle on auto: the auto button (AutoButtonController, with the
	/// BattleAISettingController it carries) turns the battle's AI on, the AI button's window has
	/// put each member on its default behaviour, and each turn the battle core's AI
	/// (automaticimpl) picks the command; the stage is won with no more taps, the result screen
	/// follows and then the stage board.
	/// </summary>
	[Collection("DATAPOOL")]
	public class BattleAutoJobTests : JobScene
	{
		[Fact]
		public void PlayerWinsStageOneOnAuto()
		{
			var screens = PlayFromHome(BattleJobTests.ToBattle.Concat(new[] {
				"wait 20", "screen", "tap autoButton", "wait 240", "tap nextButton", "wait 3", "screen",
				"tap levelupLayer", "wait 3", "tap okButton", "wait 5", "screen",
			}).ToArray());

			// The AI window opens with the battle, a slot for each member by its index.
			Assert.Contains("VerticalLayout/member0/Name: Flamewing", screens[0]);
			Assert.Contains("VerticalLayout/member3/Name: Aquafin", screens[0]);
			Assert.StartsWith("ResultController", screens[1]);
			Assert.Contains("guardian0/getexpText: +40", screens[1]);
			Assert.StartsWith("StageSelectScreen", screens[2]);
			Assert.True(PlayerPrefsData.AutoSetting);
			Assert.Equal(4, CodexUtil.ToObject<AICharaInfo[]>(PlayerPrefsData.AISetting).Count(ai => ai.ai == 1));
			Assert.True(DATAPOOL.ROOT.battlefinish.isSinglePlay);
			Assert.Contains(DATAPOOL.ROOT.map.Single(m => m.map_id == 101).area[0].stage, s => s.id == 100102);
		}

		/// <summary>
		/// With the first member on manual and auto on, its commands wait for a tap; switching auto
		/// off there sends no AI attack: the same member's commands stay up.
		/// </summary>
		[Fact]
		public void SwitchingAutoOffWhileAManualMemberWaitsSendsNoAttack()
		{
			var screens = PlayFromHome(BattleJobTests.ToBattle.Concat(new[] {
				"tap VerticalLayout/member0", "tap AIOffButton", "tap autoButton", "wait 20", "screen",
				"tap autoButton", "wait 15", "screen",
			}).ToArray());

			Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", screens[0]);
			Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", screens[1]);
			Assert.False(PlayerPrefsData.AutoSetting);
		}
	}
}
