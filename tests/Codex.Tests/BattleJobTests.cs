using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The single battle job: a stage tile, the helper and the deck select start the stage
	/// (map/stagestart spends its stamina and builds the battle), the battle screen opens with the
	/// battle core on the server's scenario, its treasure box lists the drops caught so far, and
	/// the in-battle options retire it back to the map.
	/// </summary>
	[Collection("DATAPOOL")]
	public class BattleJobTests : JobScene
	{
		internal static readonly string[] ToBattle =
		{
			"tap closeButton", "tap StoryButton", "wait 5", "tap 1001Green Plains/button", "wait 5",
			"tap ButtonContainer/resTileLine1(Clone)/Tiles[2]/SelfButton#1", "wait 3",
			"tap helperSelectItem(Clone)#2", "wait 3", "tap startButton", "wait 8",
		};

		/// <summary>
		/// Plays a battleinit through BattleCorePP as SingleBattlePlayer does (on the static tables
		/// in DATAPOOL.ROOT): each guardian's attack on the first living enemy each turn, every drop
		/// caught; returns the core's result of the win.
		/// </summary>
		internal static jalraren.battle.v20150427.ResultInfo Win(battlesysteminit_t init, string uid)
		{
			var core = new jalraren.battle.v20150427.BattleCorePP();
			core.SingleBattleInit(init.stage_id, init, null, "single", false);
			core.loadNextWave(false, "0");
			for (int turn = 0; core.gamedata.gamestates != jalraren.battle.v20150427.gamephasing.PLAYER_WIN; turn++) {
				Assert.True(turn < 40, "stage 1 is won in a few turns");
				if (core.gamedata.gamestates == jalraren.battle.v20150427.gamephasing.NEED_NEXTWAVE) {
					core.loadNextWave(false, "0");
					continue;
				}
				var target = System.Array.FindIndex(core.gamedata.enemy.g, e => e.hp > 0);
				jalraren.battle.v20150427.battlesequenceimpl.actionPlayerHalf(core, 1, target, 0);
				var drops = core.currentTurnResult.timeline.Where(t => t.does == jalraren.battle.v20150427.CDXstorytype.ITEM_DROP).Select(t => (object)t.what).ToArray();
				if (drops.Length > 0) core.catchDroppedItems(drops, uid);
				if (core.gamedata.gamestates == jalraren.battle.v20150427.gamephasing.HALF_2_ENEMY)
					jalraren.battle.v20150427.battlesequenceimpl.actionEnemyHalf(core);
			}
			return core.getResult(uid);
		}

		/// <summary>
		/// The win by taps: each guardian's attack on its turn clears wave 1, the change to wave 2
		/// and wave 2; StageCleared sends the core's result to map/stagefinish, whose reply fills the
		/// result screen (35: the party's exp), and its taps lead back to the stage board with the
		/// next stage open.
		/// </summary>
		[Fact]
		public void PlayerWinsStageOneByTapsAndSeesTheResult()
		{
			var attacks = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 30).SelectMany(c => c);
			var screens = PlayFromHome(ToBattle.Concat(new[] { "wait 20" }).Concat(attacks).Concat(new[] {
				"wait 8", "tap nextButton", "wait 3", "screen", "tap levelupLayer", "wait 3", "tap okButton", "wait 5", "screen",
			}).ToArray());

			Assert.StartsWith("ResultController", screens[0]);
			Assert.Contains("guardian0/guardianNameText: Flamewing", screens[0]);
			Assert.Contains("guardian0/getexpText: +40", screens[0]);
			Assert.Contains("guardian2/nowLvText: 3", screens[0]);
			Assert.StartsWith("StageSelectScreen", screens[1]);
			// The header shows the finish's coins: the first clear's 10 and the Slime's caught 20.
			Assert.Contains("header/status/HaveCoinNum: 130", screens[1]);
			var finish = DATAPOOL.ROOT.battlefinish;
			Assert.True(finish.isSinglePlay);
			Assert.Equal(20, finish.dropgold);
			Assert.Equal(new[] { 2 }, finish.dropped.Select(d => d.item_id));   // wave 2's Growth Stone, caught
			Assert.Equal(3, finish.guardian_get_exp.Length);
			Assert.Contains(DATAPOOL.ROOT.map.Single(m => m.map_id == 101).area[0].stage, s => s.id == 100102);
		}

		/// <summary>A guardian already at its level cap (30) wins too: the result screen still opens.</summary>
		[Fact]
		public void AGuardianAtItsLevelCapWinsAndTheResultShows()
		{
			Server.Player["guardian"][0]["level"] = 30;
			Server.Player["guardian"][0]["exp"] = 8700;
			var attacks = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 30).SelectMany(c => c);
			var screens = PlayFromHome(ToBattle.Concat(new[] { "wait 20" }).Concat(attacks).Concat(new[] { "wait 8", "tap nextButton", "wait 3", "screen" }).ToArray());

			Assert.StartsWith("ResultController", screens[0]);
			Assert.Contains("guardian0/nowLvText: 30", screens[0]);
		}

		/// <summary>
		/// Rival's Galeclaw (the first helper) has Gale Slash (10 MP) but 7 MP on its first turn: the
		/// skill's button only shows its description, and the attack takes the turn on to Flamewing.
		/// </summary>
		[Fact]
		public void AGuardianShortOfEnergyCannotChooseItsSkill()
		{
			var toBattle = ToBattle.Select(c => c == "tap helperSelectItem(Clone)#2" ? "tap helperSelectItem(Clone)#1" : c);
			var attacks = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 3).SelectMany(c => c);
			var screens = PlayFromHome(toBattle.Concat(new[] { "wait 20" }).Concat(attacks).Concat(new[] {
				"screen", "tap SkillButton1", "wait 15", "tap SkillButton0", "wait 15", "screen",
			}).ToArray());

			Assert.Contains("buttonLayer/turnPlayerNameText: Galeclaw", screens[0]);
			Assert.Contains("SkillButton1", screens[0]);
			Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", screens[1]);
		}

		[Fact]
		public void PlayerStartsStageOneAndRetiresFromTheBattle()
		{
			var screens = PlayFromHome(ToBattle.Concat(new[] {
				"wait 20", "screen", "tap SkillButton0", "wait 15", "screen",
				"tap parentTreasureBoxes", "wait 1", "screen", "tap _Close", "wait 1",
				"tap Option", "wait 1",
				"tap retireButton", "wait 1",
				"tap RetaireConfirmationDialog(Clone)/retireButton", "wait 5",
				"screen",
			}).ToArray());

			string battle = screens[0], turn = screens[1], treasure = screens[2], map = screens[3];
			Assert.StartsWith("Battle2DController", battle);
			Assert.Contains("areaLayer/maxWaveText: 2", battle);
			// The first wave is in and the first guardian's commands are up (its bundles loaded).
			Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", battle);
			Assert.Contains("SkillButton0", battle);
			// The attack (on one enemy, no target tap needed) plays its turn: the next guardian's commands.
			Assert.Contains("buttonLayer/turnPlayerNameText: Aquafin", turn);
			var init = DATAPOOL.ROOT.battleinit;
			Assert.Equal(100101, init.stage_id);
			Assert.Equal(new[] { "Flamewing", "Aquafin", "Stonehorn", "Aquafin" }, init.guardian.Select(g => g._params.name));
			Assert.Equal(new[] { 501, 501, 502 }, init.waves_meta.SelectMany(w => w.en));

			Assert.Contains("dialogs: TreasureController", treasure);

			Assert.StartsWith("MapScreen", map);
			Assert.Contains("CurrentStamina: 3", map);
		}

		/// <summary>
		/// Wave 2's chest (the Growth Stone) is caught with no exception logged: the battle screen's
		/// treasure icon counts it and the treasure dialog lists it.
		/// </summary>
		[Fact]
		public void ACaughtChestShowsOnTheTreasureIconAndInTheTreasureDialog()
		{
			var exceptions = new List<string>();
			UnityEngine.Application.LogCallback onLog = (condition, stack, type) => { if (condition.Contains("Exception")) exceptions.Add(condition); };
			UnityEngine.Application.logMessageReceived += onLog;
			var attacks = Enumerable.Repeat(new[] { "tap SkillButton0", "wait 15" }, 20).SelectMany(c => c);
			PlayFromHome(ToBattle.Concat(new[] { "wait 20" }).Concat(attacks).Concat(new[] { "tap parentTreasureBoxes", "wait 1" }).ToArray());
			UnityEngine.Application.logMessageReceived -= onLog;

			Assert.Empty(exceptions);
			Assert.Equal(1, UnityEngine.Object.FindObjectOfType<TreasureBoxIcon>().getNum);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<TreasureBoxItem>());
		}
	}

	/// <summary>
	/// A battle left open when the game ends (no retire, no finish) is offered again at the next
	/// start of the same device and server: session/login's battle_resume, map/singleresume and
	/// the resume dialog; resuming opens the battle from the saved state, declining retires it.
	/// </summary>
	[Collection("DATAPOOL")]
	public class BattleResumeJobTests : JobScene
	{
		static string[] StartAgain(params string[] commands)
		{
			UnityEngine.EngineLoop.Reset();
			var output = new StringWriter();
			Player.FirstScene.Build();
			UnityEngine.EngineCommands.Output = output;
			UnityEngine.EngineCommands.RunCommands(new StringReader(string.Join("\n", new[] { "wait 2", "tap startButton", "wait 8" }.Concat(commands))));
			return output.ToString().Replace("\r", "").Split("screen: ").Skip(1).ToArray();
		}

		[Fact]
		public void AnOpenBattleIsOfferedAtTheNextStartAndResumed()
		{
			PlayFromHome(BattleJobTests.ToBattle);
			var screens = StartAgain("screen", "tap buttonRight", "wait 8", "screen", "tap SkillButton0", "wait 15", "screen");
			Assert.StartsWith("TipsDownloadScreen", screens[0]);
			Assert.Contains("messageText: A battle was interrupted. Resume it?", screens[0]);
			Assert.StartsWith("Battle2DController", screens[1]);
			Assert.Contains("areaLayer/maxWaveText: 2", screens[1]);
			// The saved battle's panels and the first guardian's commands are back, and its turn plays on.
			Assert.Contains("playerLayer/PlayerController3/Name: Aquafin", screens[1]);
			Assert.Contains("buttonLayer/turnPlayerNameText: Flamewing", screens[1]);
			Assert.Contains("buttonLayer/turnPlayerNameText: Aquafin", screens[2]);
		}

		[Fact]
		public void DecliningTheResumeRetiresTheBattleAndGoesHome()
		{
			PlayFromHome(BattleJobTests.ToBattle);
			var screens = StartAgain("tap buttonLeft", "wait 8", "screen");
			Assert.StartsWith("HomeScreen", screens[0]);
			Assert.All(BattleResumeData.LoadBattleData(), Assert.Empty);
		}
	}

	/// <summary>
	/// The server's side of a single battle: what it refuses, what it keeps open, and what it pays
	/// for the battle core's result of the scenario it built.
	/// </summary>
	[Collection("DATAPOOL")]
	public class StageServerTests : System.IDisposable
	{
		readonly DatapoolSnapshot savedPool = new DatapoolSnapshot();
		readonly GameState state;
		readonly AppMethods methods;

		public StageServerTests()
		{
			state = new GameState(JobScene.ServerData());
			methods = new AppMethods(state);
			state.Sid = "sid";
		}

		public void Dispose() => savedPool.Restore();

		JObject Call(string method, params object[] args) => methods.Table[method](new RpcParams(JArray.FromObject(args)));

		static string Refusal(System.Action call) => Assert.Throws<RpcError>(call).Message;

		[Fact]
		public void StageStartRefusesAClosedStageAnUnknownHelperAndTooLittleStamina()
		{
			Assert.Equal("rc_stage_closed", Refusal(() => Call("map/stagestart", 100102, "1000002")));
			Assert.Equal("rc_param_error", Refusal(() => Call("map/stagestart", 100101, "9999999")));
			state.Player["userdata"]["ap"]["current"] = 4;
			Assert.Equal("rc_ap_shortage", Refusal(() => Call("map/stagestart", 100101, "1000002")));
		}

		[Fact]
		public void StageStartOpensABattleToResumeUntilItIsRetired()
		{
			var reply = Call("map/stagestart", 100101, "1000002");
			Assert.Equal(3, (int)reply["userdata"]["ap"]["current"]);
			Assert.Equal(1, (int)Call("session/login")["battle_resume"]["state"]);
			Call("map/stageretire");
			Assert.Equal(0, (int)Call("session/login")["battle_resume"]["state"]);
		}

		int[][] WinStageOne()
		{
			DATAPOOL.ROOT.safeupdateDP(Call("staticdata/enumerate").ToObject<DATAPOOL>());
			var init = Call("map/stagestart", 100101, "1000002")["battleinit"].ToObject<battlesysteminit_t>();
			return BattleJobTests.Win(init, "1000001").rewardgetcode;
		}

		[Fact]
		public void StageFinishPaysTheCoresWinAndOpensTheNextStage()
		{
			var code = WinStageOne();
			var reply = Call("map/stagefinish", 100101, code);

			var finish = reply["battlefinish"];
			Assert.Equal(20, (int)finish["dropgold"]);                           // the Slime's coins
			Assert.Equal(new[] { 2 }, finish["dropped"].Select(d => (int)d["item_id"]));  // a Growth Stone
			Assert.Equal(10 + 10 + 20, (int)finish["guardian_get_exp"][0]["getexp"]);
			Assert.Equal(3, finish["guardian_get_exp"].Count());                  // not the helper
			Assert.Equal(new[] { 1, 2 }, finish["reward"].Concat(finish["first_reward"]).Select(r => (int)r["item_t"]).OrderBy(t => t));
			Assert.Equal(130, (int)reply["userdata"]["coin_free"]);                // the first clear's 10 coins and the caught 20
			var area = reply["map_change"][0]["area"][0];
			Assert.Contains(100102, area["stage"].Select(s => (int)s["id"]));
			Assert.Equal(new[] { 9, 15 }, area["tid_new"].Select(t => (int)t));
			Assert.Equal(0, (int)Call("session/login")["battle_resume"]["state"]);

			Assert.Equal("rc_battle_not_open", Refusal(() => Call("map/stagefinish", 100101, code)));
		}

		[Fact]
		public void StageFinishRefusesACodeThatIsNotTheBattles()
		{
			var code = WinStageOne();
			code[0][4] ^= 1;
			Assert.Equal("rc_param_error", Refusal(() => Call("map/stagefinish", 100101, code)));
			code[0][4] ^= 1;
			code[0][0] = 1000;
			Assert.Equal("rc_param_error", Refusal(() => Call("map/stagefinish", 100101, code)));
		}

		[Fact]
		public void ContinueCostsAHundredCoinsAndNeedsThem()
		{
			Call("map/stagestart", 100101, "1000002");
			Assert.Equal(0, (int)Call("map/singlecontinue")["userdata"]["coin_free"]);
			Assert.Equal("rc_coin_shortage", Refusal(() => Call("map/singlecontinue")));
			Call("map/stageretire");
			Assert.Equal("rc_battle_not_open", Refusal(() => Call("map/singleresume")));
		}
	}
}
