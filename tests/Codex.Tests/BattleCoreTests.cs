using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using jalraren.battle.v20150427;
using Newtonsoft.Json;
using Xunit;

namespace Codex.Tests
{
	/// <summary>
	/// The battle core (jalraren.battle.v20150427.BattleCorePP) driven the way SingleBattlePlayer
	/// drives it, on a two-wave stage shipped under data/battle: staticdata.json holds the static
	/// rows, stagestart.json the stage-start reply (uid and battleinit); both are merged into
	/// DATAPOOL.ROOT as replies are.
	///
	/// The stage: Hero (level 10: atk 1000, def 200, hp 1000, mp 5) with Slash (10001: 2 MP,
	/// effect 100, one enemy). Wave 1: a Slime (def 100, hp 150; 10 exp; group 9001 drops 30 gold
	/// always and a stone never). Wave 2: a Wolf (atk 300, def 100, hp 300; 20 exp; a quest enemy;
	/// group 9002 drops 2 stones always; the area's quest item 3001 drops at 100%).
	/// Slash deals (1000/5*2/2 - 100/5/4) = 195 × 0.95..1.04, ×1.1 on a repeated hit of the same
	/// target; Bite deals (300/5*2/2 - 200/5/4) = 50 × 0.95..1.04. So the Slime falls to one Slash
	/// and the Wolf to two, and the Wolf bites once in between.
	/// </summary>
	[Collection("DATAPOOL")]
	public class BattleCoreTests
	{
		const int SLASH = 10001;

		static string DataDir([CallerFilePath] string self = "")
		{
			return Path.Combine(Path.GetDirectoryName(self), "data", "battle");
		}

		static void LoadStage()
		{
			foreach (var reply in new[] { "staticdata.json", "stagestart.json" })
				DATAPOOL.ROOT.safeupdateDP(JsonConvert.DeserializeObject<DATAPOOL>(File.ReadAllText(Path.Combine(DataDir(), reply))));
		}

		static BattleCorePP StartStage()
		{
			LoadStage();
			var init = DATAPOOL.ROOT.battleinit;
			var core = new BattleCorePP();
			core.SingleBattleInit(init.stage_id, init, null, "single", false);
			core.loadNextWave(false, "0");
			return core;
		}

		/// <summary>
		/// Buffs (Might: +30 atk) and debuffs (Weaken: -30 atk, Frail: -100 maxhp) as abilities
		/// install them, read back through the stats the damage rule uses. simulate_damage is the
		/// damage rule without crit, guard or spread: Slash on the Slime is 195 at +0% atk, 135 at
		/// -30% (1000×0.7/5 = 140, less 5), 255 at +30%.
		/// </summary>
		[Fact]
		public void DebuffsLowerAndBuffsRaiseTheStatsTheyName()
		{
			var core = StartStage();
			var hero = core.gamedata.player.g[0];
			var slime = core.gamedata.enemy.g[0];
			var ability = DATAPOOL.ROOT.Ability;
			System.Func<int> slash = () => {
				var atk = hero.getPhysicalAttack();
				atk.ab_effect_value = ability[SLASH.ToString()].effect[0];
				return atk.simulate_damage(slime.getPhysicalTarget());
			};

			Assert.Equal(195, slash());
			hero.ability_effect_add(hero.debuff, ability["30001"], 0);
			Assert.Equal(135, slash());
			hero.ability_effect_add(hero.buff, ability["30002"], 0);
			Assert.Equal(195, slash());

			hero.ability_effect_add(hero.debuff, ability["30003"], 0);
			Assert.Equal(900, hero.maxhp);
		}

		/// <summary>
		/// A debuff on a resistance slot (Expose: -150 in slot 18, the resistance to critical hits,
		/// proc 1) lowers that resistance by its full strength, beyond what a signed byte holds.
		/// </summary>
		[Fact]
		public void AResistanceDebuffLowersTheResistanceByItsFullStrength()
		{
			var hero = StartStage().gamedata.player.g[0];
			int byBuff = -1;
			var before = hero.get_current_resistance(1, ref byBuff);

			hero.ability_effect_add(hero.debuff, DATAPOOL.ROOT.Ability["30004"], 0);
			Assert.Equal(before - 150, hero.get_current_resistance(1, ref byBuff));
		}

		[Fact]
		public void TwoWaveStageIsWonAndPaysItsDropsAndExp()
		{
			LoadStage();
			var uid = DATAPOOL.ROOT.uid;
			var init = DATAPOOL.ROOT.battleinit;

			// SingleBattlePlayer.PreInitialize
			var core = new BattleCorePP();
			core.SingleBattleInit(init.stage_id, init, null, "single", false);
			var log = core.loadNextWave(false, "0");
			Assert.Equal(0, log.wavenum_internal);
			Assert.Contains(log.timeline, t => t.does == CDXstorytype.PROMPT);

			var halves = new List<int>();
			int playerHalves = 0;
			while (core.gamedata.gamestates != gamephasing.PLAYER_WIN) {
				Assert.True(playerHalves < 10, "the stage should be won in a few turns");
				if (core.gamedata.gamestates == gamephasing.NEED_NEXTWAVE) {
					Assert.Contains(log.timeline, t => t.does == CDXstorytype.WAVE_CLEARED);
					log = core.loadNextWave(false, "0");
					continue;
				}
				Assert.Equal(gamephasing.HALF_1_PLAYER, core.gamedata.gamestates);

				// SendAction: the player half, then the drops of this half are caught
				// (DropItemReport), then the enemy half (RequestSecondHalfLog).
				battlesequenceimpl.actionPlayerHalf(core, SLASH, 0, 0);
				playerHalves++;
				halves.Add(core.gamedata.internalwavepos);
				var drops = core.currentTurnResult.timeline.Where(t => t.does == CDXstorytype.ITEM_DROP).Select(t => t.what).ToArray();
				if (drops.Length > 0)
					core.catchDroppedItems(drops, uid);

				battlesequenceimpl.actionEnemyHalf(core);
				log = core.currentTurnResult;
			}

			Assert.Contains(log.timeline, t => t.does == CDXstorytype.STAGE_CLEARED);
			Assert.Equal(new[] { 0, 1, 1 }, halves);

			var hero = core.gamedata.player.g[0];
			Assert.InRange(1000 - hero.hp, 47, 52);   // one Bite
			Assert.Equal(5, hero.sp);                  // +5 for being hit
			Assert.Equal(5, hero.mp);                  // 5 +2 per prompt (3) -2 per Slash (3)

			var result = core.getResult(uid);
			var code = result.rewardgetcode;
			Assert.Equal(10 + 20, code[0][0]);         // exp of both enemies
			Assert.Equal(30, code[0][1]);              // the Slime's gold, caught
			Assert.Equal(1, code[0][2]);               // no continue
			Assert.Equal(1, code[0][3]);               // within the speed-clear turns
			Assert.Equal(10 ^ 101, code[0][4]);        // level checksum ^ stage id
			Assert.Equal(new[] { 501, 502 }, code[2]); // defeated enemies
			Assert.NotEmpty(code[3]);                  // the battle log

			var dropped = result.dropped.Select(d => (d.item_t, d.item_id, d.item_num)).OrderBy(d => d.item_t).ToArray();
			Assert.Equal(new[] { (2, 2001, 2), (7, 3001, 1) }, dropped);   // the stones and the quest item
			Assert.Equal(result.dropped.Select(d => d.q).ToArray(), code[1]);
			Assert.Equal(2, code[1].Distinct().Count());
		}
	}
}
