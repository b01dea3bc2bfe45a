using System;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The guardian menu's server rules on the seeded player: what each call refuses (the checks the
	/// screens make before calling) and what it computes.
	/// </summary>
	public class GuardianServerRulesTests
	{
		readonly GameState state = new GameState(JobScene.ServerData());
		readonly AppMethods app;

		public GuardianServerRulesTests()
		{
			app = new AppMethods(state);
		}

		JObject Call(string method, params object[] args) => app.Table[method](new RpcParams(JArray.FromObject(args)));

		void Refused(string method, params object[] args) =>
			Assert.Equal("rc_param_error", Assert.Throws<RpcError>(() => Call(method, args)).Message);

		[Fact]
		public void SaleKeepsPartyLockedAndFavouriteGuardians()
		{
			Refused("guardian/sale", "gd0004", "gd0001");
			Call("guardian/lockflg", "gd0005", 1);
			Refused("guardian/sale", "gd0005");
			Call("guardian/lockflg", "gd0005", 0);
			Call("guardian/selectionflg", "gd0005", 1);
			Refused("guardian/sale", "gd0005");
			Refused("guardian/sale", "gd0004", "gd0004");
			// The party guardian's gear is taken off only when it is sold: gd0001 keeps ge0001.
			Assert.Equal("gd0001", (string)state.Player["gear"][0]["gd_uid"]);
		}

		[Fact]
		public void PartiesTakeOnlyOwnGuardiansOncePerDeck()
		{
			Refused("guardian/setformation4", 0, "gd0001", "gd0002", "gd0003", "gd0001", "", "", "", "", "", "", "", "");
			Refused("guardian/setformation4", 0, "gd0001", "gd0002", "gd0003", "gd9999", "", "", "", "", "", "", "", "");
			Refused("guardian/setformation4", 3, "gd0001", "gd0002", "gd0003", "", "", "", "", "", "", "", "", "");
			Refused("guardian/setformation4", 0, "gd0001", "gd0002", "gd0003");
			var ud = Call("guardian/setformation4", 1, "gd0001", "gd0002", "gd0003", "", "gd0004", "gd0001", "", "gd0005", "", "", "", "")["userdata"];
			Assert.Equal(new[] { "1", "gd0001", "gd0002", "gd0003", "gd0004", "gd0001", "", "", "", "" }, ud["formation"].ToObject<string[]>());
			Assert.Equal(new[] { "", "gd0005", "" }, ud["formation_4"].ToObject<string[]>());
		}

		[Fact]
		public void NamesStonesAndPersonalitiesAreChecked()
		{
			Refused("guardian/setname", "gd0001", "");
			Refused("guardian/usestone", "gd0001", 2, 6);
			Refused("guardian/usestone", "gd0001", 2, 0);
			// Fire stones (HP +1 each) stop at maxhp_mgs (100) times the learned rating (100%).
			Refused("guardian/usestone", "gd0001", 1, 101);
			// 3 growth stones: 200 + 300 exp reaches level 7 (420 exp), not 8 (560).
			Assert.Null(Call("guardian/usestone", "gd0001", 2, 3)["guardian_change"]);
			var gd = Call("guardian/usestone", "gd0001", 1, 1)["guardian_change"][0];
			Assert.Equal(7, (int)gd["level"]);
			Assert.Equal(1, (int)gd["boost_hp"]);
			Assert.Equal(0, (int)Call("guardian/usestone", "gd0001", 1, 2)["item_stone_change"][0]["num"]);
			// Wise needs one reincarnation.
			Refused("guardian/personal", "gd0001", 3);
			Assert.Equal(2, (int)Call("guardian/personal", "gd0001", 2)["guardian_change"][0]["personal_id"]);
		}

		[Fact]
		public void EvolutionRebirthAndMaterializationNeedTheirMaterials()
		{
			Refused("guardian/upgrade", "gd0001");
			Call("guardian/upgrade", "gd0004");
			Refused("guardian/realization", 4);
			// Rebirth takes a guardian of the same origin that is not in a party.
			Refused("guardian/reincarnation", "gd0001", "gd0002", 1);
			Refused("guardian/reincarnation", "gd0005", "gd0001", 1);
			var reborn = Call("guardian/reincarnation", "gd0001", "gd0005", 3);
			Assert.Equal(1, (int)reborn["guardian_change"][0]["reincarnation"]);
			Assert.Equal("gd0005", (string)reborn["guardian_delete"][0]);
			// A full box (rank 1 holds 50) takes no more.
			state.Player["userdata"]["ext_guardian"] = 4 - 50;
			Refused("guardian/realization", 1);
			state.Player["userdata"]["ext_guardian"] = 0;
			var made = Call("guardian/realization", 1);
			Assert.Equal(0, (int)made["item_guardian_change"][0]["num"]);
			Refused("guardian/realization", 1);
		}
	}
}
