using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The gear job, from the gear page of a guardian that wears none: equip a gear in the leg slot
	/// (the guardian's ATK goes up by its main effect), lock it in its detail dialog, take it off again.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GearJobTests : JobScene
	{
		static readonly string[] ToGearPage =
		{
			"tap closeButton", "tap guardianButton", "wait 2", "tap listButton", "wait 2",
			"tap Aquafin/selfButton", "wait 3",
		};

		[Fact]
		public void PlayerEquipsLocksAndTakesOffAGearOnAGuardian()
		{
			var screens = PlayFromHome(ToGearPage.Concat(new[]
			{
				"screen", "tap gearTab", "tap Leg/ChangeButton", "wait 3", "screen",
				"tap Iron Greaves/SelfButton", "wait 2", "tap DecideButton", "wait 3", "screen",
				"tap statusTab", "tap statusTab", "screen", "tap gearTab", "tap gearTab",
				"tap Leg/SelfButton", "wait 2", "tap LockIcon", "tap CancelButton", "wait 2",
				"tap Leg/ChangeButton", "wait 3", "tap RemoveButton", "wait 3", "screen",
			}).ToArray());

			string list = screens[1], equipped = screens[2], status = screens[3], removed = screens[4];
			Assert.Contains("resStatusView(Clone)/atkText: 36", screens[0]);
			Assert.StartsWith("GuardianGearScreen", list);
			Assert.Contains("Iron Greaves/NameText: Iron Greaves", list);
			Assert.Contains("Swift Boots/NameText: Swift Boots", list);
			Assert.DoesNotContain("Old Charm", list);

			Assert.StartsWith("GuardianDetailScreen", equipped);
			Assert.Contains("Container/Leg/NameText: Iron Greaves", equipped);
			Assert.Contains("resStatusView(Clone)/atkText: 44", status);

			Assert.StartsWith("GuardianDetailScreen", removed);
			Assert.Contains("Container/Leg/NameText: 装備なし", removed);
			var gear = DATAPOOL.ROOT.gear.Single(g => g.unique_id == "ge0003");
			Assert.Equal("", gear.gd_uid);
			Assert.Equal(1, gear.lock_flg);
			Assert.DoesNotContain(DATAPOOL.ROOT.guardian.Single(g => g.unique_id == "gd0002").gears, w => w.U == "ge0003");
		}
	}

	/// <summary>
	/// The gear sale from the guardian hub: the list (by rarity) sorted by filled sub slots, most first,
	/// the worn gear not offered, one gear sold for its exchange stones.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GearSaleJobTests : JobScene
	{
		[Fact]
		public void PlayerSortsTheGearListAndSellsAGear()
		{
			var screens = PlayFromHome(
				"tap closeButton", "tap guardianButton", "wait 2", "tap gearSaleButton", "wait 3",
				"tap SortButton", "wait 1", "tap EffectNumButton", "wait 1", "screen",
				"tap Old Charm/SelfButton", "tap DecideButton", "wait 2", "tap SaleButton", "wait 3", "screen");

			string sorted = screens[0], sold = screens[1];
			Assert.StartsWith("GearSaleScreen", sorted);
			var names = sorted.Split('\n').Where(l => l.Contains("/NameText: ")).Select(l => l.Split(": ").Last());
			Assert.Equal(new[] { "Swift Boots", "Iron Greaves", "Bronze Sword", "Leather Cap", "Old Charm" }, names);
			Assert.Contains("Old Charm/SelfButton", sorted);
			Assert.DoesNotContain("Bronze Sword/SelfButton", sorted);

			Assert.StartsWith("GearSaleScreen\ndialogs: GuardianSaleResultDialog", sold);
			Assert.Contains("cellRes(Clone)/rewardText: Fire Stone", sold);
			Assert.Contains("cellRes(Clone)/rewardNum: 2", sold);
			Assert.DoesNotContain(DATAPOOL.ROOT.gear, g => g.unique_id == "ge0005");
			Assert.Equal(3 + 2, DATAPOOL.ROOT.item_stone.Single(i => i.id == 1).num);
		}
	}

	/// <summary>
	/// Gear inheritance from the guardian hub: a base gear and its open slot, a material of the same
	/// series (the worn one not offered) and its filled slot; the base shows the effect taken over
	/// and the material is used up.
	/// </summary>
	[Collection("DATAPOOL")]
	public class GearInheritanceJobTests : JobScene
	{
		[Fact]
		public void PlayerInheritsOneGearsEffectIntoAnother()
		{
			var screens = PlayFromHome(
				"tap closeButton", "tap guardianButton", "wait 2", "tap gearInheritanceButton", "wait 3",
				"tap Iron Greaves/SelfButton", "wait 2", "tap SubSlots[1]/SelectButton", "wait 3", "screen",
				"tap Swift Boots/SelfButton", "wait 2", "tap SubSlots[0]/SelectButton", "wait 3", "screen",
				"tap DecideButton", "wait 4", "screen");

			string materials = screens[0], check = screens[1], done = screens[2];
			Assert.Contains("Swift Boots/SelfButton", materials);
			Assert.DoesNotContain("Bronze Sword/SelfButton", materials);
			Assert.DoesNotContain("Old Charm", materials);

			Assert.StartsWith("GearInheritanceScreen", check);
			Assert.Contains("MaterialSet/SubSlots[0]/Explain: ATK +3", check);

			Assert.StartsWith("GearInheritanceScreen\ndialogs: GearInheritanceDialog", done);
			Assert.Contains("InheritanceDialog(Clone)/GearSet/SubSlots[1]/Explain: ATK +3", done);
			Assert.DoesNotContain(DATAPOOL.ROOT.gear, g => g.unique_id == "ge0004");
			Assert.Equal(102, DATAPOOL.ROOT.gear.Single(g => g.unique_id == "ge0003").subslot[1].P);
		}
	}

	/// <summary>
	/// What the gear methods refuse (rc_param_error, nothing changed): a slot the guardian has not
	/// opened, a gear it already wears, an empty slot to take off, the sale of locked or worn gear,
	/// an inheritance from a gear of another series or into a locked slot.
	/// </summary>
	public class GearServerRulesTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		public GearServerRulesTests()
		{
			app = new AppMethods(state);
		}

		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(JArray.FromObject(args)));

		void Refused(string method, params object[] args)
		{
			string before = state.Player.ToString();
			var e = Assert.Throws<RpcError>(() => Call(method, args));
			Assert.Equal("rc_param_error", e.Message);
			Assert.Equal(before, state.Player.ToString());
		}

		[Fact]
		public void EquipAndUnequipKeepToOpenSlotsAndWornGear()
		{
			Refused("guardian/setgear", "gd0002", "ge0002");   // the neck slot never opens
			Refused("guardian/setgear", "gd0001", "ge0001");   // already worn there
			Refused("guardian/withoutgear", "gd0002", 5);      // nothing in the leg slot

			Call("guardian/setgear", "gd0002", "ge0003");
			var moved = Call("guardian/setgear", "gd0001", "ge0003");
			Assert.Equal(new[] { "gd0002", "gd0001" }, moved["guardian_change"].Select(g => (string)g["unique_id"]));
			var swapped = Call("guardian/setgear", "gd0001", "ge0004");
			Assert.Equal(new[] { "ge0004", "ge0003" }, swapped["gear_change"].Select(g => (string)g["unique_id"]));
			Assert.Equal("", (string)swapped["gear_change"][1]["gd_uid"]);
		}

		[Fact]
		public void SaleKeepsLockedAndWornGearAndPaysTheExchangeStone()
		{
			Call("gear/lockflg", "ge0005", 1);
			Refused("gear/sale", "ge0002", "ge0005");
			Refused("gear/sale", "ge0001");

			var sold = Call("gear/sale", "ge0002", "ge0003");
			Assert.Equal(1 + 2, (int)sold["exchange"]["item_stone_add"][0]["num"]);
			Assert.Equal(3 + 3, (int)sold["item_stone_change"][0]["num"]);
			Assert.Equal(new[] { "ge0001", "ge0004", "ge0005" }, state.Player["gear"].Select(g => (string)g["unique_id"]));
		}

		[Fact]
		public void ImplantMovesAFilledSlotIntoAnOpenOneOfTheSameSeries()
		{
			Refused("gear/implant", "ge0003", 0, "ge0005", 0);  // other series, no filled slot
			Refused("gear/implant", "ge0003", 2, "ge0004", 0);  // base slot 2 is locked (rare 2)
			Refused("gear/implant", "ge0003", 0, "ge0004", 1);  // material slot 1 is empty

			var result = Call("gear/implant", "ge0003", 1, "ge0004", 0);
			Assert.Equal(new[] { "ge0004" }, result["gear_delete"].Select(t => (string)t));
			var slots = (JArray)result["gear_change"][0]["subslot"];
			Assert.Equal(JTokenType.Null, slots[0].Type);
			Assert.Equal(102, (int)slots[1]["P"]);
		}
	}
}
