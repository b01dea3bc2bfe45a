using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The guardians job: from home through the menu's guardian button to the list, a guardian's
	/// detail and the guardian menu's other screens (party, sale, …); each change reaches the server
	/// and shows in the data pool and on the screens after it.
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
			// Its camera stands at the distance of the guardian's Prefab_series row (cam_d in hundredths).
			Assert.Equal((int)Server.Table("Prefab_series")[""]["cam_d"] / 100f, UnityEngine.Object.FindObjectOfType<ScreenGuardianCamera>().transform.position.z);
			Assert.Equal(1, DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0001").lock_flg);
		}

		[Fact]
		public void PlayerPutsAGuardianInThePartyThenSellsTwoOthers()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap partyButton",
				"wait 2",
				"tap deckSet/Column4/button",
				"wait 2",
				"tap Galeclaw/selfButton",
				"wait 2",
				"screen",
				"back",
				"wait 2",
				"tap sellButton",
				"wait 2",
				"tap Aquafin/selfButton",
				"tap Ember/selfButton",
				"tap decideButton",
				"wait 2",
				"tap decisionButton",
				"wait 3",
				"screen");

			Assert.Contains("deckSet/Column4/nameText: Galeclaw", screens[0]);
			Assert.Equal("gd0004", UserData.formation[3]);
			// Aquafin (in the party) is kept out; Ember (a Flamewing, rarity 3) pays 2 + 1 stones.
			string sale = screens[1];
			Assert.Contains("dialogs: GuardianSaleResultDialog", sale);
			Assert.Contains("rewardText: Fire Stone", sale);
			Assert.Contains("GuardianNum: 4", sale);
			Assert.DoesNotContain(DATAPOOL.ROOT.guardian, g => g.unique_id == "gd0005");
			Assert.Equal(5, DATAPOOL.ROOT.item_stone.Single(s => s.id == 1).num);
		}
	

		[Fact]
		public void PlayerEvolvesAGuardianAndRenamesIt()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap evolButton",
				"wait 2",
				"tap Galeclaw/selfButton",
				"wait 3",
				"tap orb1/selfButton",
				"wait 2",
				"screen",
				"tap buttonCenter",
				"tap EvolveButton",
				"wait 6",
				"screen",
				"tap renameButton",
				"wait 2",
				"type inputField Gale",
				"tap decideButton",
				"wait 2",
				"screen");

			Assert.Contains("Cells/orb1/NeedNum: 2/", screens[0]);
			// A tap on the orb opens the orbs' info.
			Assert.Contains("CommonDialog(Clone)/messageText: A guardian's orbs are the materials for its evolution.", screens[0]);
			// The two Galeclaw orbs are used up; the detail that follows shows the evolved form.
			Assert.StartsWith("GuardianDetailScreen", screens[1]);
			Assert.Contains("GuardianDetailScreen(Clone)/name: Galeclaw II", screens[1]);
			Assert.Equal(0, DATAPOOL.ROOT.item_guardian.Single(o => o.id == 4).num);
			Assert.Contains("messageText: The guardian's name is now Gale.", screens[2]);
			Assert.Contains("GuardianDetailScreen(Clone)/name: Gale\n", screens[2]);
			Assert.Equal("Gale", DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0004").name);
		}
	

		[Fact]
		public void PlayerFeedsGrowthStonesToAGuardian()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap itemButton",
				"wait 2",
				"tap Galeclaw/selfButton",
				"wait 3",
				"tap selfButton",
				"wait 2",
				"tap rightButton",
				"tap rightButton",
				"screen",
				"tap decideButton",
				"wait 5",
				"screen");

			Assert.Contains("UseNumSelectDialog(Clone)/texItemName: Growth Stone", screens[0]);
			Assert.Contains("UseNumSelectDialog(Clone)/selectNum: 2", screens[0]);
			// 20 + 2 × 100 exp: level 2 becomes 5 (200 exp); three growth stones are left.
			Assert.Contains("guardianParam/currentLevel: 5", screens[1]);
			Assert.Equal(3, DATAPOOL.ROOT.item_stone.Single(s => s.id == 2).num);
			Assert.Equal(220, DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0004").exp);
		}
	

		[Fact]
		public void PlayerMaterializesAGuardianFromOrbs()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap materializeButton",
				"wait 3",
				"screen",
				"tap Flamewing Orb/selfButton",
				"wait 3",
				"screen",
				"tap okButton",
				"wait 6",
				"screen");

			Assert.Contains("Flamewing Orb/stackText: 10", screens[0]);
			Assert.Contains("systemText: Orbs: 10 / 10", screens[1]);
			// Ten orbs become a new Flamewing, whose detail follows its reveal.
			Assert.StartsWith("GuardianDetailScreen", screens[2]);
			Assert.Contains("GuardianDetailScreen(Clone)/name: Flamewing", screens[2]);
			Assert.Equal(0, DATAPOOL.ROOT.item_guardian.Single(o => o.id == 1).num);
			Assert.Equal(3, DATAPOOL.ROOT.guardian.Count(g => g.guardian_id == 1));
		}
	

		[Fact]
		public void PlayerChangesAPersonalityAndRebornsAGuardian()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap listButton",
				"wait 2",
				"tap Galeclaw/selfButton",
				"wait 3",
				"tap typeTab",
				"wait 1",
				"tap SelectButton",
				"wait 2",
				"tap decideButton",
				"wait 2",
				"screen",
				"tap guardianButton",
				"wait 2",
				"tap rebornButton",
				"wait 2",
				"tap Flamewing/selfButton",
				"wait 3",
				"tap selfButton",
				"tap ApplyButton",
				"wait 2",
				"screen",
				"tap DecideButton",
				"wait 6",
				"screen");

			// Calm (the first other personality) replaces Brave; Wise waits for one rebirth.
			Assert.Contains("resTypeView(Clone)/DetailText: Defence up", screens[0]);
			Assert.Equal(2, DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0004").personal_id);
			// Ember, of Flamewing's origin and in no party, is the material offered.
			Assert.Contains("dialogs: PersonalCheckDialog", screens[1]);
			Assert.Contains("resReborncell(Clone)/Name: Ember", screens[1]);
			// After the gear-inheritance effect, the personality its one rebirth unlocks is shown.
			Assert.Contains("guardianParam/reinCount: 1", screens[2]);
			Assert.Contains("dialogs: PersonalSelectDialog", screens[2]);
			Assert.Contains("resSelectDialog(Clone)/TypeName: Wise", screens[2]);
			Assert.DoesNotContain(DATAPOOL.ROOT.guardian, g => g.unique_id == "gd0005");
		}
	

		[Fact]
		public void PlayerSortsTheListByLevelAndHidesFireGuardians()
		{
			// The chosen order and filter are kept for the session (TemporarilySaved): put back after.
			int sortKey = TemporarilySaved.SortKey;
			int[] visibleId = TemporarilySaved.VisibleId;
			string[] screens;
			try
			{
				screens = PlayFromHome(
					"tap closeButton",
					"tap guardianButton",
					"wait 2",
					"tap listButton",
					"wait 2",
					"tap SortButton",
					"wait 2",
					"tap LevelCell",
					"wait 2",
					"screen",
					"tap FilterButton",
					"wait 2",
					"set FireToggle off",
					"tap changeButton",
					"wait 2",
					"screen");
			}
			finally
			{
				TemporarilySaved.SortKey = sortKey;
				TemporarilySaved.VisibleId = visibleId;
			}

			string[] Names(string screen) =>
				screen.Split('\n').Where(l => l.Contains("/Level: ")).Select(l => l.Split('/')[^2]).ToArray();
			Assert.Equal(new[] { "Flamewing", "Aquafin", "Stonehorn", "Galeclaw", "Ember" }, Names(screens[0]));
			// Every element but fire stays shown (with the favourites): Flamewing and Ember go.
			Assert.Equal(new[] { "Aquafin", "Stonehorn", "Galeclaw" }, Names(screens[1]));
		}
	

		[Fact]
		public void PlayerGoesThroughTheDetailsTabsAndMarksAFavourite()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap listButton",
				"wait 2",
				"tap Galeclaw/selfButton",
				"wait 3",
				"tap abilityTab",
				"wait 1",
				"screen",
				"tap gearTab",
				"wait 1",
				"screen",
				"tap selectIcon",
				"wait 2");

			// Galeclaw learns Gale Slash at level 5; it wears no gear.
			Assert.Contains("resAbilityCell(Clone)/nameText: Gale Slash", screens[0]);
			Assert.Contains("resAbilityCell(Clone)/learnLevelText: Lv5", screens[0]);
			Assert.Contains("resGearView(Clone)/Container/Head/NameText", screens[1]);
			Assert.DoesNotContain("resAbilityCell", screens[1]);
			Assert.Equal(1, DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0004").selection_flg);
		}
	

		[Fact]
		public void TheFirstPartysLeaderCannotLeaveItsSlotEmpty()
		{
			var screens = PlayFromHome(
				"tap closeButton",
				"tap guardianButton",
				"wait 2",
				"tap partyButton",
				"wait 2",
				"tap deckSet/Column4/button",
				"wait 2",
				"tap Flamewing/selfButton",
				"wait 2",
				"screen");

			Assert.Contains("messageText: The leader cannot leave its slot in the first party empty.", screens[0]);
			Assert.Equal("gd0001", UserData.formation[0]);
			Assert.Equal("", UserData.formation[3]);
		}
	}
}
