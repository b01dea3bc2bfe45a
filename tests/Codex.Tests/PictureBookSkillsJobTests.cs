/*
 * Tests the picture book and the player skills in two ways. PlayFromHome plays a script of taps,
 * waits and "screen" steps from home, and the test reads the dumps it returns in order, then
 * checks the server's Player JSON. The server tests call the RPC table by method name and change
 * the GameState between calls, so each refusal is tested alone.
 */
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The picture book from the guardian menu (its hunt rewards handed out once, an area's
	/// guardians, a guardian's page) and the player skills from the status bar (a skill learnt with
	/// the one point opens the guardian menu's item button; the next step, without points, is not).
	/// </summary>
	[Collection("DATAPOOL")]
	public class PictureBookSkillsJobTests : JobScene
	{
		[Fact]
		public void PlayerTakesTheBooksRewardsOnceAndOpensAGuardiansPage()
		{
			// The first dump is the book index with its reward dialog. Closing that dialog and
			// tapping selfButton twice reaches an area and then a guardian's page; two backs
			// return to the index.
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap pictureBookButton",
				"wait 8",
				"screen",
				"tap closeButton",
				"tap selfButton",
				"wait 4",
				"screen",
				"tap selfButton",
				"wait 4",
				"screen",
				"back",
				"back",
				"wait 4",
				"screen");

			string index = screens[0], area = screens[1], page = screens[2], again = screens[3];
			Assert.StartsWith("GuardianPictureBookIndexScreen", index);
			Assert.Contains("GuardianBookRewardDialog(Clone)/rewardText: Fire Stone x2", index);
			Assert.Contains("pictureBookCellRes(Clone)/currentText: 4", index);
			Assert.Contains("pictureBookCellRes(Clone)/maxText: 5", index);
			// Stone 1 already stands at 5 on the server while the index shows the reward dialog.
			Assert.Equal(5, (int)Server.Player["item_stone"].Single(s => (int)s["id"] == 1)["num"]);

			// Galeclaw II, not yet met, is listed but only the met ones count.
			Assert.StartsWith("GuardianPictureBookScreen", area);
			Assert.Contains("pbGuardianCellRes(Clone)/guardianName: Galeclaw II", area);
			Assert.Contains("nowText: 4", area);
			Assert.Contains("pbGuardianCellRes(Clone)/huntClearMark/NoticeText: 10体討伐", area);

			Assert.StartsWith("GuardianPictureBookDetailScreen", page);
			Assert.Contains("GuardianPictureBookDetailScreen(Clone)/guardianName: Galeclaw", page);

			// Back on the index the reward is not handed out again.
			Assert.StartsWith("GuardianPictureBookIndexScreen", again);
			Assert.DoesNotContain("GuardianBookRewardDialog", again);
			// The count is still 5 after reopening the index, so the reward was not credited a
			// second time.
			Assert.Equal(5, (int)Server.Player["item_stone"].Single(s => (int)s["id"] == 1)["num"]);
		}

		[Fact]
		public void PlayerLearnsASkillThatOpensTheItemButtonAndCannotLearnTheNextWithoutPoints()
		{
			// Skill 3 is set back to step 0 so the script can learn its first step. Spending the
			// player's point on it leaves 0pt, as the learnt screen shows.
			Server.Player["playerskill"]["step"].Single(s => (int)s["sid"] == 3)["step"] = 0;
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"screen",
				"tap skillPointButton",
				"wait 3",
				"tap stepView[0]/button#3",
				"tap okButton",
				"wait 4",
				"screen",
				"tap stepView[1]/button#3",
				"wait 1",
				"screen",
				"tap guardianButton",
				"wait 3",
				"screen");

			// The four names follow the four "screen" steps of the script, in order.
			string locked = screens[0], learnt = screens[1], refused = screens[2], open = screens[3];
			Assert.Contains("itemLockImage", locked);
			Assert.DoesNotContain("itemButton", locked);

			Assert.StartsWith("PlayerSkillScreen", learnt);
			Assert.Contains("PlayerSkillScreen(Clone)/skillpointText: 0pt", learnt);
			Assert.Contains("header/status/skillPointText: 0", learnt);

			// The step without points brings up no dialog, and the server keeps skill 3 at step 1.
			Assert.DoesNotContain("dialogs:", refused);
			Assert.Equal(1, (int)Server.Player["playerskill"]["step"].Single(s => (int)s["sid"] == 3)["step"]);

			Assert.StartsWith("GuardianScreenTop", open);
			Assert.Contains("itemButton", open);
			Assert.DoesNotContain("itemLockImage", open);
		}
	}

	/// <summary>The server's book rewards (each once, by hunt count) and skill steps (in order, within rank and points).</summary>
	public class PictureBookSkillsServerTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts from fresh server data.
		/// Call builds AppMethods over this same state, so changes carry from one call to the next.
		/// </summary>
		readonly GameState state = new GameState(JobScene.ServerData());

		JObject Call(string method, params object[] args) => new AppMethods(state).Table[method](new RpcParams(new JArray(args)));

		[Fact]
		public void BookRewardsReachedByHuntCountAreHandedOutOnce()
		{
			// The first call completes only index 0 of book reward 1. Raising its cnt to 50
			// reaches index 1, and a third call finds nothing left to hand out.
			var first = Call("guardian/dictionaryrewardall");
			Assert.Equal(new[] { "1:0" }, first["book_reward_complete"].Select(c => $"{c["id"]}:{c["index"]}"));
			state.Player["dictionary"]["book_reward"][0]["cnt"] = 50;
			var second = Call("guardian/dictionaryrewardall");
			Assert.Equal(new[] { "1:1" }, second["book_reward_complete"].Select(c => $"{c["id"]}:{c["index"]}"));
			Assert.Empty(Call("guardian/dictionaryrewardall")["book_reward_complete"]);
			Assert.Equal(5, (int)state.Player["item_stone"].Single(s => (int)s["id"] == 1)["num"]);
			Assert.Equal(6, (int)state.Player["item_stone"].Single(s => (int)s["id"] == 2)["num"]);
		}

		[Fact]
		public void ASkillStepNeedsTheStepBeforeItTheRankAndThePoints()
		{
			state.Player["playerskill"]["step"].Single(s => (int)s["sid"] == 3)["step"] = 0;
			// Skill 6 is refused while skill 3 is at step 0. Afterwards rank 1 with a point is
			// refused, and rank 2 without a point is refused too.
			Assert.Throws<RpcError>(() => Call("player/skill_learning", 6));
			Assert.Equal(0, (int)Call("player/skill_learning", 3)["userdata"]["skill_point"]);
			state.Player["userdata"]["rank"] = 1;
			state.Player["userdata"]["skill_point"] = 1;
			Assert.Throws<RpcError>(() => Call("player/skill_learning", 6));
			state.Player["userdata"]["rank"] = 2;
			state.Player["userdata"]["skill_point"] = 0;
			Assert.Throws<RpcError>(() => Call("player/skill_learning", 6));
		}
	}
}
