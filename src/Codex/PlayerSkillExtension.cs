/*
 * Extension methods that answer player-skill questions from the player's per-series step records
 * (`self.step`) and the static skill table `DATAPOOL.ROOT.Playerskill`. Series are identified by
 * fixed IDs: 2, 3 and 14 feed the counters, and 4 is always treated as learned. Most counters sum
 * `skill_value[0]` over every static step up to the player's current step in that series.
 * `Learned` is the shared check that `HelperPointBonus` and `DeckRelease` build on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;


namespace Codex
{
	public static class PlayerSkillExtension
	{
		/// スキルの取得フラグ
		public static bool Learned(this playerskill_t self, int sid, int step = 1)
		{
			// Series 4 counts as learned before any null check, so it returns true even when
			// `self` is null.
			if (sid == 4) return true;	// 常時取得扱い。
			if (self == null) return false;

			if (self.step == null) {
				CodexUtil.DError("PlayerSkill Step Is Null");
				return false;
			}

			// Only the player's record for the series is compared, and the default `step` of 1
			// means "at least the first step". For example, a record at step 2 passes for step 1
			// or 2 and fails for step 3.
			var item = self.step.FirstOrDefault(s => s.sid == sid);
			if (item == null) {
				return false;
			}

			return item.step >= step;
		}

		/// 未解放時のダイアログ表示
		public static IObservable<UniRx.Unit> LockDialog(this playerskill_t self, int sid, int step = 1)
		{
			// Picks the static entry for the series and the requested step, whose name and step
			// number fill the locked-skill dialog.
			var sd = DATAPOOL.ROOT.Playerskill.findBySeries(sid).FirstOrDefault(s => s.step == step);

			return ObservableDialog.Create (
										CONSTPARAM.Dialogcommon.ENUM_ID.PLAYERSKILL_LOCKED, 
										new object[]{ sd.name, sd.step }).AsUnitObservable ().FirstOrDefault();

		}

		public static float MagicStoneRating(this playerskill_t self)
		{
			if (self == null) {
				return 0f;
			}
			// 1.SeriesIDが3のステップを取得する
			var myStepOfSetsType3 = self.step.FirstOrDefault (s => s.sid == 3);
			if (myStepOfSetsType3 == null) {
				return 0f;
			}

			// 2.取得できなかった場合はデフォルト値で返す
			// 3.取得できたなら、seriesIdとステップを条件に価格を計算する
			var hand = 
				DATAPOOL.ROOT.Playerskill
					.findBySeries(myStepOfSetsType3.sid)
					.Where(ps => ps.step <= myStepOfSetsType3.step)
					.Sum(ps => ps.skill_value[0])
					;

			return (float)(hand / 100f);
		}

		public static int ReincarnationCount(this playerskill_t self)
		{
			if (self == null) {
				return 0;
			}

			// Any non-null `self` gives the fixed value 6, whatever the player has learned.
			return 6;
		}

		public static int FormationCount(this playerskill_t self)
		{
			if (self == null) {
				return 0;
			}

			var formation = self.step.FirstOrDefault (s => s.sid == 14);
			if (formation == null) return 0;

			return 
				DATAPOOL.ROOT.Playerskill
					.findBySeries(formation.sid)
					.Where(ps => ps.step <= formation.step)
					.Sum(ps => ps.skill_value[0]);
		}

		public static int FriendCount(this playerskill_t self)
		{
			if (self == null) {
				return 0;
			}


			var friends = self.step.FirstOrDefault (s => s.sid == 2);
			if (friends == null) {
				return 0;
			}
			// Only steps 1 and 2 of series 2 add to the friend count. Step 3 of the same series is
			// the one `HelperPointBonus` checks instead.
			return 
				DATAPOOL.ROOT
					.Playerskill
					.findBySeries(friends.sid)
					.Where(_ps => _ps.step < 3)
					.Where(_ps => _ps.step <= friends.step)
					.Sum(_ps => _ps.skill_value[0])
					;
		}

		public static float HelperPointBonus(this playerskill_t self)
		{
			return self.Learned (2, 3) ? 1.5f : 1f;
		}

		public static bool DeckRelease(this playerskill_t self, int deckIndex)
		{
			switch (deckIndex) {
			case 0:
			case 1:
				return true;
			default:
				// Decks 0 and 1 are always open. Deck index n needs step n-1 of series 14, so deck
				// 2 needs step 1 and deck 3 needs step 2. The check reads the global player skill
				// data rather than `self`.
				return DATAPOOL.ROOT.playerskill.Learned (14, deckIndex - 1);
			}
		}

}
}
