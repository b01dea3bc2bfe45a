using System.Linq;
using jalraren.battle.v20150427;

namespace Codex {
/// <summary>
/// Extension helpers for JALRARENTimeLine and arrays of it. Nullable fields read with .Value throw when
/// the value is absent; the Before, After and Damage helpers return -1 instead.
/// </summary>
public static class JALRARENTimelineUtil
{
	/// <summary>
	/// クラスEnemyGuardian_Netを生成するメソッド
	/// </summary>
	public static EnemyGuardian_Net EnemySpawn (this JALRARENTimeLine t)
	{
		return new EnemyGuardian_Net (t.gdata); 
	}

	/// <summary>
	/// NEXT_WAVEだったらTrue、それ以外がFalse.
	/// 戦闘開始時のNEXT_WAVE
	/// </summary>
	/// <returns>The start wave.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsStartWave (this JALRARENTimeLine timeline)
	{
		if (timeline.does != CDXstorytype.NEXTWAVE)
			return false;
		// Throws when opt or opt.before is null on a NEXTWAVE entry.
		return (timeline.opt.before.Value == 0);
	}

	/// <summary>
	/// 通常ウェイブへのNEXT_WAVEかどうか
	/// </summary>
	/// <returns><c>true</c>, if normal next wave was ised, <c>false</c> otherwise.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsNormalNextWave (this JALRARENTimeLine timeline)
	{
		if (timeline.does != CDXstorytype.NEXTWAVE)
			CodexUtil.DLog ("storytype is not NEXT_WAVE " + timeline.does);
		// Any type other than NEXTWAVE is only logged and still evaluated, so opt and its flags
		// must be present. For example, after=2 with neither the boss nor the bonus flag set gives
		// true.
		return timeline.opt.after.Value > 1 && !timeline.opt.is_bonus.Value && !timeline.opt.is_boss.Value;
	}

	/// <summary>
	/// ボーナスウェイブへのNEXT_WAVEかどうか
	/// </summary>
	/// <returns><c>true</c>, if bonus next wave was ised, <c>false</c> otherwise.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsBonusNextWave (this JALRARENTimeLine timeline)
	{
		if (timeline.does != CDXstorytype.NEXTWAVE)
			CodexUtil.DLog ("storytype is not NEXT_WAVE " + timeline.does);
		// is_bonus and is_boss are exclusive here; with both set, none of the three wave checks
		// returns true.
		return timeline.opt.after.Value > 1 && !timeline.opt.is_boss.Value && timeline.opt.is_bonus.Value;
	}

	/// <summary>
	/// ボスウェイブへのNEXT_WAVEかどうか
	/// </summary>
	/// <returns><c>true</c>, if boss next wave was ised, <c>false</c> otherwise.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsBossNextWave (this JALRARENTimeLine timeline)
	{
		if (timeline.does != CDXstorytype.NEXTWAVE)
			CodexUtil.DLog ("storytype is not NEXT_WAVE current storytype is " + timeline.does);
		return timeline.opt.after.Value > 1 && timeline.opt.is_boss.Value && !timeline.opt.is_bonus.Value;
	}

	/// <summary>
	/// is_registでなければtrueを返す
	/// </summary>
	/// <param name="timeline">Timeline.</param>
	public static bool IsInfected(this JALRARENTimeLine timeline)
	{
		// Unlike IsRegist, this throws when opt or is_regist is null instead of treating the entry
		// as resisted.
		return !timeline.opt.is_regist.Value;
	}

	/// <summary>
	/// Playerかどかをチェックするbooleanメソッドの一つです。
	///Trueであればプレイヤー　Falseであれば何かほかのsideでしょう。
	/// </summary>
	/// <returns><c>true</c>, if player was ised, <c>false</c> otherwise.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsPlayer (this JALRARENTimeLine timeline)
	{
		return timeline.side == CDXsidecode.PLAYER;
	}

	/// <summary>
	/// Enemyかどかをchecするbooleanメソッドの一つです。
	/// Trueであればエネミー　Falseであれば何かほかのsideでしょう。
	/// </summary>
	/// <returns><c>true</c>, if enemy was ised, <c>false</c> otherwise.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsEnemy (this JALRARENTimeLine timeline)
	{
		return timeline.side == CDXsidecode.ENEMY;
	}

	public static void TodoStatusIconAdd(this JALRARENTimeLine [] timeline)
	{

	}

	public static void TodoStatusIconDel(this JALRARENTimeLine [] timeline)
	{
	}

	/// <summary>
	/// ability_idに対応するAbilityの静的データを返す。ability_idが無ければnull
	/// </summary>
	/// <returns>The ability.</returns>
	/// <param name="self">Self.</param>
	public static Datapool.Staticdata.Ability SD_Ability (this JALRARENTimeLine self)
	{
		if (!self.ability_id.HasValue)
			return null;

		// Only the null-id case is handled here; what findById returns for an unknown id is left
		// to DatapoolFinderEx.
		return DatapoolFinderEx.findById (DATAPOOL.ROOT.Ability, self.ability_id.Value);
	}

	/// <summary>
	/// whatに対応するEnemy_guardianの静的データを返す
	/// </summary>
	/// <returns>The enem y_guardian.</returns>
	/// <param name="self">Self.</param>
	public static Datapool.Staticdata.Enemy_guardian SD_Enemy_guardian (this JALRARENTimeLine self)
	{
		return DatapoolFinderEx.findById (DATAPOOL.ROOT.Enemy_guardian, self.what);
	}

	/// <summary>
	/// whatに対応するPlayer_guardianの静的データを返す
	/// </summary>
	/// <returns>The play er_guardian.</returns>
	/// <param name="self">Self.</param>
	public static Datapool.Staticdata.Player_guardian SD_Player_guardian (this JALRARENTimeLine self)
	{
		return DatapoolFinderEx.findById (DATAPOOL.ROOT.Player_guardian, self.what);
	}

	/// <summary>
	/// Timeline経由でPlayerが感染していたらtrue感染していなかったらfalseを返す
	/// </summary>
	public static bool IsPlayerInfected (this JALRARENTimeLine[] timeline)
	{
		return timeline.Any (t => t.does == CDXstorytype.ABILITY_DIFFERED && t.side == CDXsidecode.PLAYER);
	}

	/// <summary>
	/// 敵が感染していたらtrue
	/// 感染していなかったらfalse
	/// </summary>
	/// <returns><c>true</c>, if enemy infected was ised, <c>false</c> otherwise.</returns>
	/// <param name="timeline">Timeline.</param>
	public static bool IsEnemyInfected (this JALRARENTimeLine[] timeline)
	{
		return timeline.Any (t => t.does == CDXstorytype.ABILITY_DIFFERED && t.side == CDXsidecode.ENEMY);
	}

	/// <summary>
	/// NEXT_WAVEが含まれているかを判定します。
	/// </summary>
	/// <returns><c>true</c>, if next wave was hased, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool has_NextWave (this JALRARENTimeLine[] self)
	{
		return self.Any (o => o.does == CDXstorytype.NEXTWAVE);
	}

	/// <summary>
	///ターンチェンジかどうかを判定していきます
	/// trueが帰ってくればターンチェンジ
	///falseが帰ってくればターンチェンジしていない
	/// </summary>
	/// <returns><c>true</c>, if turn change was hased, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool has_TurnChange (this JALRARENTimeLine[] self)
	{
		return self.Any (o => o.does == CDXstorytype.TURNCHANGE);
	}

	/// <summary>
	/// 連携中ならばtrueもしくはfalse
	/// </summary>
	/// <returns><c>true</c>, if chain was ised, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool IsChain (this JALRARENTimeLine self)
	{
		// A chain needs a count of at least 2, and opt must not be null.
		return self.opt.chain_count != null && self.opt.chain_count > 1;
	}

	/// <summary>
	/// クリティカルだった場合trueを返す
	/// </summary>
	/// <returns><c>true</c>, if critical was ised, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool IsCritical (this JALRARENTimeLine self)
	{
		return self.opt != null && self.opt.is_critical != null && self.opt.is_critical == true;
	}

	/// <summary>
	/// is_registはレジスト状態かどうか
	/// </summary>
	/// <returns><c>true</c>, if regist was ised, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool IsRegist (this JALRARENTimeLine self)
	{
		// A missing opt or a missing flag counts as resisted.
		return self.opt == null || self.opt.is_regist == null || self.opt.is_regist == true;
	}

	/// <summary>
	/// 攻撃回避
		/// trueだったら回避したよ
		/// falseは回避できませんでしたよ
	/// </summary>
	public static bool IsAvoid (this JALRARENTimeLine self)
	{
		return self.opt != null && self.opt.is_avoid != null && self.opt.is_avoid == true;
	}

	/// <summary>
	/// チェックしているものがbonus状態ならばtrue
	/// そうでなければfalse
	/// </summary>
	public static bool IsBonus (this JALRARENTimeLine self)
	{
		// Unlike IsBoss, a null opt throws here.
		if (self.opt.is_bonus == null)
			return false;
		return self.opt.is_bonus == true;
	}

	/// <summary>
	/// ボス戦かどうかをチェックする
	/// </summary>
	/// <returns><c>true</c>, if boss was ised, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool IsBoss (this JALRARENTimeLine self)
	{
		return (self.opt != null) && (self.opt.is_boss != null) && self.opt.is_boss == true;
	}

	/// <summary>
	/// アビリティIDを返す
	/// </summary>
	/// <returns>The identifier.</returns>
	/// <param name="self">Self.</param>
	public static int AbilityId (this JALRARENTimeLine self)
	{

		return self.ability_id.Value;
	}

	/// <summary>
	/// ゴルスラの逃げるアビリティならtrue
	/// </summary>
	/// <returns><c>true</c>, if gorusura nigeru was ised, <c>false</c> otherwise.</returns>
	/// <param name="self">Self.</param>
	public static bool IsGorusuraNigeru (this JALRARENTimeLine self)
	{
		// Throws when ability_id is null.
		return self.ability_id.Value == 3000029;
	}

	/// <summary>
	/// optのafterを返す。無ければ-1
	/// </summary>
	/// <returns>The after.</returns>
	/// <param name="self">Self.</param>
	public static int After (this JALRARENTimeLine self)
	{
		if (self.opt != null && self.opt.after != null)
			return self.opt.after.Value;
        return -1;
	}

	/// <summary>
	/// optのbeforeを返す。無ければ-1
	/// </summary>
	public static int Before (this JALRARENTimeLine self)
	{
		if (self.opt != null && self.opt.before != null)
			return self.opt.before.Value;
        return -1;
	}

	/// <summary>
	/// optのdamageを返す。無ければ-1
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="self">Self.</param>
	public static int Damage (this JALRARENTimeLine self)
	{
		if (self.opt != null && self.opt.damage != null)
			return self.opt.damage.Value;
		return -1;
	} 

}
}
