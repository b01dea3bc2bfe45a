/// <summary>
/// Two IGuardian_t implementations. cache_gd_t returns cached guardian fields that the caller sets.
/// GachaGd_t holds only a guardian id and derives its name, level and boosts from the static
/// guardian record, with fixed values for the rest. Both look up that record by guardian_id through
/// DatapoolFinderEx on every Sdata call, without storing it. cache_gd_t falls back to the record's
/// name when its own is null or empty, while GachaGd_t always uses the record's name, level cap and
/// per-stat max values.
/// </summary>
public class cache_gd_t : Codex.IGuardian_t
{
	// ? キャッシュデータ
	public string uid { get; set; }
	public string unique_id { get; set; }
	public int guardian_id { get; set; }
	public string name { get; set; }
	public int level { get; set; }
	public int luck { get; set; }
	public int reincarnation { get; set; }
	public int boost_hp { get; set; }
	public int boost_atk { get; set; }
	public int boost_def { get; set; }
	public int boost_int { get; set; }
	public int boost_mgr { get; set; }
	public int boost_luck { get; set; }
	public int personal_id { get; set; }

	// ? ギア装備状態
	public guardian_gear_t[] gears { get; set; }

	public cache_gd_t() { }

	#region インターフェース

	public string  Uid()             { return uid; }
	public string  UniqueId()        { return unique_id; }

	/// <summary>
	/// Looked up again on each call. Name, and every GachaGd_t value that depends on the record,
	/// repeats this lookup.
	/// </summary>
	public Datapool.Staticdata.Player_guardian  Sdata() { return DatapoolFinderEx.findById<Datapool.Staticdata.Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, this.guardian_id); }

	// 常に名前情報は存在する
	public string  Name()            { return string.IsNullOrEmpty(name) ? Sdata().name : name; }
	public int     Level()           { return level; }
	/// <summary>
	/// The cached data has no exp field, so Exp is always 0.
	/// </summary>
	public int     Exp()             { return 0; }
	public int     Luck()            { return luck; }
	public int     Reincarnation()   { return reincarnation; }

	public int     BoostHp()         { return boost_hp; }
	public int     BoostAtk()        { return boost_atk; }
	public int     BoostDef()        { return boost_def; }
	public int     BoostInt()        { return boost_int; }
	public int     BoostMgr()        { return boost_mgr; }
	public int     BoostLuck()       { return boost_luck; }
	public int     PersonalType()    { return personal_id; }

	public guardian_gear_t[]  Gear() { return gears; }

    #endregion
}

namespace Codex
{
	public class GachaGd_t : IGuardian_t
	{
		private int guardian_id;

		/// <summary>
		/// Only stores the id. Every record lookup happens later, inside the interface methods.
		/// </summary>
		public GachaGd_t(int g_id)
		{
			guardian_id = g_id;
		}

		/// <summary>
		/// These are fixed strings, so every GachaGd_t instance reports the same Uid and UniqueId.
		/// </summary>
		public string Uid() { return "gacha_uid"; }
		public string UniqueId() { return "gacha_unique"; }

		public Datapool.Staticdata.Player_guardian  Sdata() { return DatapoolFinderEx.findById<Datapool.Staticdata.Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, this.guardian_id); }

		// 常に名前情報は存在する
		public string Name() { return Sdata().name; }
		/// <summary>
		/// Level is the record's levelcap, so a gacha guardian is reported at its maximum level.
		/// </summary>
		public int Level() { return Sdata().levelcap; }
		public int Exp() { return 0; }
		public int Luck() { return 0; }
		public int Reincarnation() { return 0; }

		/// <summary>
		/// Each boost comes from the record's matching max value, not from stored state.
		/// </summary>
		public int BoostHp() { return Sdata().maxhp_mgs; }
		public int BoostAtk() { return Sdata().maxatk_mgs; }
		public int BoostDef() { return Sdata().maxdef_mgs; }
		public int BoostInt() { return Sdata().maxmagatk_mgs; }
		public int BoostMgr() { return Sdata().maxmagdef_mgs; }
		public int BoostLuck() { return Sdata().maxluck_mgs; }
		/// <summary>
		/// The personal type is fixed at 1 for every instance.
		/// </summary>
		public int PersonalType() { return 1; }

		// 常に無し
		public guardian_gear_t[] Gear() { return new guardian_gear_t[0]; }
	}
}
