/*
 * Joins one guardian's live record (gd) with its static master data (sd) and turns them into
 * display values, stats and picture-book state. Assigning gd through its private setter recomputes
 * the reactive properties the UI binds to, so a changed record must go through UpdateGuardianT or
 * Refresh. Stats combine growth-table values, a percent personality bonus, equipped gear process
 * values and a rebirth bonus. The record's Boost values fill separate Add reactive properties.
 * Also here: an equality comparer keyed on static ID, and a dialog that routes to the shop or
 * guardian list.
 */
namespace Codex
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using CONSTPARAM;
	using Datapool;
	using Datapool.Staticdata;

	/// <summary>
	/// ガーディアン情報
	/// </summary>
	[Serializable]
	public class PlayerGuardianInfo
	{
		public const int REBORN_LIMIT = 6;

		/// <summary>
		/// Backing field for gd; writing it directly skips the reactive refresh and the
		/// personality-bonus cache reset done by the gd setter.
		/// </summary>
		private IGuardian_t _gd;

		// ガーディアンID
		[SerializeField] int guardian_id;
		// ダミーガーディアンID
		public int dummyId;

		// ガーディアン名
		public UniRx.StringReactiveProperty NameRP = new UniRx.StringReactiveProperty();

		// 選択フラグ
		public UniRx.BoolReactiveProperty IsSelectionRP = new UniRx.BoolReactiveProperty();

		/// <summary>
		/// Filled from MaxHp in the gd setter; it does not change when gear or level change until
		/// gd is reassigned.
		/// </summary>
		public UniRx.IntReactiveProperty MaxHpRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty MaxAtkRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty MaxDefRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty MaxMagAtkRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty MaxMagDefRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty MaxLuckRP = new UniRx.IntReactiveProperty();

		/// <summary>
		/// Written as a side effect of HpByLevel with the record's current HP boost; that boost is
		/// not added into MaxHp.
		/// </summary>
		public UniRx.IntReactiveProperty AddHpRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty AddAtkRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty AddDefRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty AddMagAtkRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty AddMagDefRP = new UniRx.IntReactiveProperty();

		public UniRx.IntReactiveProperty AddLuckRP = new UniRx.IntReactiveProperty();

		/// <summary>
		/// Read by the Bonus* stats and the gear-socket checks, so those values reflect the last gd
		/// assignment rather than the live record.
		/// </summary>
		public UniRx.IntReactiveProperty RebornCountRP = new UniRx.IntReactiveProperty();

		public UniRx.StringReactiveProperty PersonalNameRP = new UniRx.StringReactiveProperty();

		public UniRx.BoolReactiveProperty IsLockRP = new UniRx.BoolReactiveProperty();

		/// <summary>
		/// sd is set before gd because the gd setter computes stats that read sd. A null g leaves
		/// both sd and gd null.
		/// </summary>
		public PlayerGuardianInfo(IGuardian_t g)
		{
			if (g != null) {
				this.sd = g.Sdata();
			}
			this.gd = g;
		}

		/// <summary>
		/// Static-only instance: gd stays null, so Name falls back to sd.name, and members that
		/// read gd throw a null reference exception.
		/// </summary>
		public PlayerGuardianInfo(Datapool.Staticdata.Player_guardian s)
		{
			this.sd = s;
		}

		/// <summary>
		/// Here sd comes from the given id rather than from g.Sdata(), so stats use that id's
		/// growth data. guardian_id still comes from g.Sdata() in the gd setter. A failed lookup
		/// logs and leaves sd null.
		/// </summary>
		public PlayerGuardianInfo(IGuardian_t g, int id)
		{
			if (g != null) {
				this.sd = DatapoolFinderEx.findById<Datapool.Staticdata.Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, id);
				if (this.sd == null) {
					CodexUtil.ELog(string.Format("ガーディアンID[{0}]は存在しません", id));
				}
			}
			this.gd = g;
		}

		/// <summary>
		/// Logs the old and new records as JSON, re-reads sd from the new record, then reassigns gd
		/// so every reactive property is recomputed.
		/// </summary>
		public void UpdateGuardianT(IGuardian_t g)
		{
			CodexUtil.DLog("update guardian_t \n" + "before---------- \n" + CodexUtil.DebugToJson(gd) + "\n" + "after---------- \n" + CodexUtil.DebugToJson(g));
			if (g != null) {
				this.sd = g.Sdata();
			}
			this.gd = g;
		}

		/// <summary>
		/// Reassigns the same record to force a full recompute and drop the cached personality
		/// bonus, e.g. after gear changes.
		/// </summary>
		public void Refresh()
		{
			this.UpdateGuardianT(this._gd);
		}

		/// <summary>
		/// The setter order matters. The cache is cleared first so PersonalityBonus re-reads the
		/// new personality type. RebornCountRP is set before the Max* values because the Bonus*
		/// stats read it.
		/// </summary>
		public IGuardian_t gd {
			get {
				return this._gd;
			}
			private set {
				this.personalBonus = null;
				this._gd = value;
				if (this._gd == null) {
					return;
				}
				Datapool.Staticdata.Player_guardian static_data = this._gd.Sdata();
				if (static_data == null) {
					CodexUtil.ELog(string.Format("存在しないガーディアンを所持しています"));
					return;
				}
				this.guardian_id = static_data.ID;
				this.IsLockRP.Value = this.isLock;
				this.IsSelectionRP.Value = this.isSelection;
				this.NameRP.Value = this.Name;
				var bonus = this.gd.Level();
				this.PersonalNameRP.Value = this.PersonalityBonus.name;
				this.RebornCountRP.Value = this.gd.Reincarnation();
				this.MaxHpRP.Value = this.MaxHp;
				this.MaxAtkRP.Value = this.MaxAtk;
				this.MaxDefRP.Value = this.MaxDef;
				this.MaxMagAtkRP.Value = this.MaxMagAtk;
				this.MaxMagDefRP.Value = this.MaxMagdef;
				this.MaxLuckRP.Value = this.MaxLuck;
			}
		}

		//---------------------------------
		// プロパティ
		//---------------------------------
		public string Name
		{
			get {
				// Throws when both gd and sd are null.
				return (this.gd == null) ? this.sd.name : this.gd.Name();
			}
		}

		// ガーディアンを一意に識別する文字列
		public string uid {
			get {
				return this.gd.Uid();
			}
		}

		// ガーディアン静的データ
		public Datapool.Staticdata.Player_guardian sd {
			get;
			set;
		}

		// データが未選択かどうか
		public bool isNull {
			get {
				return this.sd == null;
			}
		}

		// ヘルパーかどうか
		public bool isHelper {
			get {
				// True for any non-guardian_t record and also for a null gd, since the as-cast
				// yields null and the is-test fails.
				return !((this.gd as guardian_t) is guardian_t);
			}
		}

		// ガーディアンに割り当てられたID
		public int ID {
			get {
				return this.sd.ID;
			}
		}

		// ガーディアンに割り当てられたオリジンID
		public int OriginID {
			get {
				return this.sd.origin_id;
			}
		}

		// ガーディアンに割り当てられた進化先ID
		public int EvoID {
			get {
				return this.sd.evo_id;
			}
		}

		/// <summary>
		/// With no evolution target (evo_id 0) this tests the guardian's own rarity, otherwise the
		/// target's. A missing target logs and falls back to its own rarity. A true result zeroes
		/// every Bonus* rebirth stat.
		/// </summary>
		public bool IsEvolto5 {
			get {
				if (this.sd.evo_id == 0) {
					return this.sd.rarity == 5;
				}
				Player_guardian evoSd = DatapoolFinderEx.findById<Datapool.Staticdata.Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, this.sd.evo_id);
				if (evoSd == null) {
					CodexUtil.ELog(string.Format("ID[{0}]のガーディアンに存在しない進化先IDが指定されています", this.sd.ID));
					return this.sd.rarity == 5;
				}
				return evoSd.rarity == 5;
			}
		}

		// ガーディアンが固定かどうか
		public bool isLock {
			get {
				// Only guardian_t carries lock_flg; any other record type reads as unlocked.
				if (this.gd as guardian_t is guardian_t) {
					var t = (guardian_t)this.gd;
					return t.lock_flg == 1;
				}
				return false;
			}
		}

		// ガーディアンが主人公かどうか
		public bool isSelection {
			get {
				if (this.gd as guardian_t is guardian_t) {
					var t = (guardian_t)this.gd;
					return t.selection_flg == 1;
				}
				return false;
			}
		}

		// ガーディアンがパーティーメンバーに入っているか
		public bool isParty {
			get {
				// Tests whether the record's UniqueId appears in the stored formation list.
				return Enumerable.Contains<string>(UserData.GetFormation(), this.gd.UniqueId());
			}
		}

		public bool isRarityOver4 {
			get {
				return this.sd.rarity >= 4;
			}
		}

		// ガーディアンの属性
		public int Element {
			get {
				return this.sd.element;
			}
		}

		public Sprite elementSprite()
		{
			return this.sd.elementSprite();
		}

		// ガーディアンのユニークID固定値
		public string uniqueId {
			get {
				return this.gd.UniqueId();
			}
		}

		// ガーディアンの3Dモデルプレハブのファイル名
		public string prefab3d {
			get {
				return this.sd.prefab3d();
			}
		}

		// ガーディアンの2Dアイコン画像のファイル名
		public string tpsheet {
			get {
				return this.sd.TpsheetIcon();
			}
		}

		// 2Dアイコン画像
		public Sprite thumbnail()
		{
			return this.sd.thumbnail();
		}

		// ガーディアンを進化させる時に必要な素材ガーディアンのID
		public int[] MaterialsID {
			get {
				return this.sd.evo_material;
			}
		}

		public int[] MaterialsNum {
			get {
				// Drops zero and negative counts, e.g. {2,1,0,0} becomes {2,1}. MaterialsID is
				// returned without this filter.
				return this.sd.evo_material_value.Where((int n) => n > 0).Select((int n) => n).ToArray();
			}
		}

		// ガーディアンの足防具（ソケット）がオープンする転生数
		public int LegGearOpenNum {
			get {
				// Index 0 of gear_equip_reincarnation is the leg-socket threshold and index 1 the
				// threshold for the other sockets.
				return this.sd.gear_equip_reincarnation[0];
			}
		}

		// ガーディアンの足防具以外（ソケット）がオープンする転生数
		public int OtherGearOpenNum {
			get {
				return this.sd.gear_equip_reincarnation[1];
			}
		}

		// ガーディアンの足防具（ソケット）がオープンしているかどうか
		public bool IsLegGearOpen {
			get {
				// Open once the rebirth count reaches the threshold, e.g. threshold 3 with 3
				// rebirths is open.
				return this.RebornCountRP.Value >= this.sd.gear_equip_reincarnation[0];
			}
		}

		// ガーディアンの足防具以外（ソケット）がオープンしているかどうか
		public bool IsOtherGearOpen {
			get {
				return this.RebornCountRP.Value >= this.sd.gear_equip_reincarnation[1];
			}
		}

		// ガーディアンが装備している最大４個のギア情報
		private guardian_gear_t[] Gears {
			get {
				return this.gd.Gear();
			}
		}

		// ガーディアンが装備しているすべてのギア情報
		public GearInfo[] EquipGears()
		{
			// Returns null, not an empty array, when the record has no gear. Null slots are
			// skipped. Each call builds new GearInfo objects tagged with this guardian's ids.
			if (Gears.NullOrEmpty<guardian_gear_t>()) {
				return null;
			}
			return
				this.Gears.Where((gear) => gear != null).Select((gear) => {
					return new GearInfo(gear, this.uniqueId, this.uid);
				}).ToArray();
		}

		/**
		 * 性格補正を加味したプロセス効果値を取得する
		 * ここから取得するのは最大値時の補正値
		 */
		public int GearProcPlus (int procID)
		{
			// Sums the values of matching main and sub processes across all equipped gear. Sub
			// processes without static data are skipped before their ID is compared. EquipGears is
			// rebuilt on each of the three calls.
			if (EquipGears() == null) {
				return (0);
			}
			// メインプロセスで計算
			var mainSlot =
				EquipGears().SelectMany((g) => g.gearMainProcs).Where((g) => g.GetSdProc().ID == procID).Sum((g) => g.ProcValue());
			// サブプロセスで計算
			var subSlot =
				EquipGears().SelectMany((g) => g.gearSubProc).Where((g) => g.GetSdProc() != null).Where((g) => g.GetSdProc().ID == procID).Sum((g) => g.ProcValue());

			return mainSlot + subSlot;
		}

		// ガーディアンの2Dアイコン画像
		public Sprite thumbnailDummy()
		{
			return this.thumbnailD();
		}

		public string tpsheetDummy {
			get {
				// dummyId is appended without zero padding, unlike bookIdString.
				return "out/g_" + this.dummyId;
			}
		}

		private Sprite thumbnailD()
		{
			// Falls back to a fixed default icon when no sprite exists for dummyId.
			Sprite sp = SpriteLoader.loadSprite("guardian_icon_" + this.dummyId);
			if (sp == null) {
				sp = SpriteLoader.loadSprite("guardian_icon_00000");
			}
			return sp;
		}


		/*
		 * 最大HP
		 *  HP*性格ボーナス(%) + プロセス補正値
		 */
		public int MaxHp {
			// Uses the record's current level. The HP boost is published to AddHpRP but not
			// included here.
			get {
				return this.HpByLevel(Level) + this.BonusHp;
			}
		}
		/*
		 * 最大Luk
		 *  Luk + プロセス補正値
		 */
		public int MaxLuck {
			get {
				// Capped at 100, e.g. 90 from level, personality and gear plus a rebirth bonus of
				// 15 gives 100.
				return Mathf.Min(this.LuckByLevel(Level) + this.BonusLuck, 100);
			}
		}
		/*
		 * 最大Atk
		 *  Atk*性格ボーナス(%) + プロセス補正値
		 */
		public int MaxAtk {
			get {
				return this.AtkByLevel(Level) + this.BonusAtk;
			}
		}
		/*
		 * 最大Def
		 *  Def*性格ボーナス(%) + プロセス補正値
		 */
		public int MaxDef {
			get {
				return this.DefByLevel(Level) + this.BonusDef;
			}
		}
		/*
		 * 最大MAtk
		 *  MAtk*性格ボーナス(%) + プロセス補正値
		 */
		public int MaxMagAtk {
			get {
				return this.MagAtkByLevel(Level) + this.BonusMatk;
			}
		}
		/*
		 * 最大MDef
		 *  MDef*性格ボーナス(%) + プロセス補正値
		 */
		public int MaxMagdef {
			get {
				return this.MagDefByLevel(Level) + this.BonusMdef;
			}
		}


		/*
		 * HPレベル補正
		 */
		public int HpByLevel(int level)
		{
			var ret = 0;
			var lvHP = 0;
			// Integer math: growth 1234 with a personality hp of 110 gives 1234*110/100 = 1357.
			// The sum of process 101 from gear is then added.
			ret = lvHP = growth.lv_hp(this.sd, level);
			// 性格補正を加味
			ret = ret * this.PersonalityBonus.hp / 100;
			ret += this.GearProcPlus(101); // HPが参照するプロセス効果値
			this.AddHpRP.Value = this.gd.BoostHp();
			return ret;
		}
		/*
		 * LUKレベル補正
		 */
		public int LuckByLevel(int level)
		{
			var ret = 0;
			var lvLuck = 0;
			ret = lvLuck = growth.lv_luck(this.sd, level);
			// 性格補正を加味
			ret += this.PersonalityBonus.luck;
			ret += this.GearProcPlus(11); // LUKが参照するプロセス効果値
			// Side effect: publishes the luck boost to AddLuckRP each time this runs.
			this.AddLuckRP.Value = this.gd.BoostLuck();
			return ret;
		}
		// ATKレベル補正
		public int AtkByLevel(int level)
		{
			var ret = 0;
			var lvAtk = 0;
			ret = lvAtk = growth.lv_phyatk(this.sd, level);
			// 性格補正を加味
			ret = ret * this.PersonalityBonus.at / 100;
			// Same pattern as HP, using personality at and gear process 102.
			ret += this.GearProcPlus(102); // 攻撃力が参照するプロセス効果値
			this.AddAtkRP.Value = this.gd.BoostAtk();
			return ret;
		}

		// DEFレベル補正
		public int DefByLevel(int level)
		{
			var ret = 0;
			var lvDef = 0;
			ret = lvDef = growth.lv_phydef(this.sd, level);
			// 性格補正を加味
			ret = ret * this.PersonalityBonus.df / 100;
			// Same pattern as HP, using personality df and gear process 103.
			ret += this.GearProcPlus(103); // 防御力が参照するプロセス効果値
			this.AddDefRP.Value = this.gd.BoostDef();
			return ret;
		}

		// MATKレベル補正
		public int MagAtkByLevel(int level)
		{
			var ret = 0;
			var lvMatk = 0;
			ret = lvMatk = growth.lv_magatk(this.sd, level);
			// 性格補正を加味
			ret = ret * this.PersonalityBonus.mat / 100;
			// Same pattern as HP, using personality mat and gear process 104.
			ret += this.GearProcPlus(104); // 魔法攻撃力が参照するプロセス効果値
			// Magic attack's published boost comes from BoostInt.
			this.AddMagAtkRP.Value = this.gd.BoostInt();
			return ret;
		}

		// MDEFレベル補正
		public int MagDefByLevel(int level)
		{
			var ret = 0;
			var lvMdef = 0;
			ret = lvMdef = growth.lv_magdef(this.sd, level);
			// 性格補正を加味
			ret = ret * this.PersonalityBonus.mdf / 100;
			// Same pattern as HP, using personality mdf and gear process 105.
			ret += this.GearProcPlus(105); // 魔法防御力が参照するプロセス効果値
			this.AddMagDefRP.Value = this.gd.BoostMgr();
			return ret;
		}

		public int Rarity {
			get {
				return this.sd.rarity;
			}
		}

		public int Race {
			get {
				return this.sd.race;
			}
		}

		public int[] newAbility {
			get {
				// Keeps only positive ability IDs, so positions match the filtered array, not the
				// raw table.
				return this.sd.ability.Where((int a) => a > 0).ToArray();
			}
		}

		public int[] unLockAbility {
			get {
				// Keeps only positive learn levels. LearnAbilityLevel indexes this filtered array.
				return this.sd.ability_learn_lv.Where((int a) => a > 0).ToArray();
			}
		}

		public IEnumerable<Datapool.Staticdata.Ability> PsvAbility()
		{
			// Deferred query: lookups run on each enumeration, and an ID not found in the table
			// yields a null entry.
			return from p in this.sd.passive
				where p > 0
				select DatapoolFinderEx.findById<Datapool.Staticdata.Ability, int>(DATAPOOL.ROOT.Ability, p);
		}

		public Datapool.Staticdata.Ability ExAbility {
			get {
				return this.sd.SPAbility();
			}
		}

		public int AddMaxAtk {
			get {
				// Magic-stone cap times the player-skill rating, truncated toward zero, e.g. 33 *
				// 1.5 = 49.5 gives 49. The other AddMax* stats follow this pattern.
				return (int)((float)this.sd.maxatk_mgs * DATAPOOL.ROOT.playerskill.MagicStoneRating());
			}
		}

		public int AddMaxDef {
			get {
				return (int)((float)this.sd.maxdef_mgs * DATAPOOL.ROOT.playerskill.MagicStoneRating());
			}
		}

		public int AddMaxHp {
			get {
				return (int)((float)this.sd.maxhp_mgs * DATAPOOL.ROOT.playerskill.MagicStoneRating());
			}
		}

		public int AddMaxLuck {
			get {
				return (int)((float)this.sd.maxluck_mgs * DATAPOOL.ROOT.playerskill.MagicStoneRating());
			}
		}

		public int AddMaxMagAtk {
			get {
				return (int)((float)this.sd.maxmagatk_mgs * DATAPOOL.ROOT.playerskill.MagicStoneRating());
			}
		}

		public int AddMaxMagDef {
			get {
				return (int)((float)this.sd.maxmagdef_mgs * DATAPOOL.ROOT.playerskill.MagicStoneRating());
			}
		}

		public int AddedMaxAtk {
			get {
				// Remaining boost room: cap minus current boost, e.g. 150 - 40 = 110. It can go
				// negative if the boost exceeds the cap.
				return this.AddMaxAtk - this.gd.BoostAtk();
			}
		}

		public int AddedMaxDef {
			get {
				return this.AddMaxDef - this.gd.BoostDef();
			}
		}

		public int AddedMaxHp {
			get {
				return this.AddMaxHp - this.gd.BoostHp();
			}
		}

		public int AddedMaxLuck {
			get {
				return this.AddMaxLuck - this.gd.BoostLuck();
			}
		}

		public int AddedMaxMagAtk {
			get {
				return this.AddMaxMagAtk - this.gd.BoostInt();
			}
		}

		public int AddedMaxMagDef {
			get {
				return this.AddMaxMagDef - this.gd.BoostMgr();
			}
		}

		public int CurrentBoostHp {
			get {
				return this.gd.BoostHp();
			}
		}

		public int CurrentBoostLuck {
			get {
				return this.gd.BoostLuck();
			}
		}

		public int CurrentBoostAtk {
			get {
				return this.gd.BoostAtk();
			}
		}

		public int CurrentBoostDef {
			get {
				return this.gd.BoostDef();
			}
		}

		public int CurrentBoostMatk {
			get {
				return this.gd.BoostInt();
			}
		}

		public int CurrentBoostMdef {
			get {
				return this.gd.BoostMgr();
			}
		}

		// ガーディアン転生レベルの数値補正
		public int BonusHp {
			get {
				// Uses the rebirth count cached in RebornCountRP, not the record's live value.
				return this.CalBonusHp(this.RebornCountRP.Value);
			}
		}
		public int CalBonusHp(int rebornCount)
		{
			// Divides before multiplying, so small bases lose precision. For example, growth HP
			// 1234 /100 = 12, times reincarnation_bonus 5 = 60, times 3 rebirths = 180. The base
			// is raw growth, without personality or gear.
			return (this.IsEvolto5) ? 0 : (growth.lv_hp(this.sd, this.Level) / 100 * this.sd.reincarnation_bonus) * rebornCount;
		}

		public int BonusLuck {
			get {
				return this.CalBonusLuck(this.RebornCountRP.Value);
			}
		}
		public int CalBonusLuck(int rebornCount)
		{
			// Nonzero only for rarity 5 with IsEvolto5 false: 5 per rebirth, e.g. 3 rebirths give
			// 15.
			return this.IsEvolto5 ? 0 : (this.Rarity < 5) ? 0 : 5 * rebornCount;
		}

		public int BonusAtk {
			get {
				return this.CalBonusAtk(this.RebornCountRP.Value);
			}
		}
		public int CalBonusAtk(int rebornCount)
		{
			return this.IsEvolto5 ? 0 : (growth.lv_phyatk(this.sd, this.Level) / 100 * this.sd.reincarnation_bonus) * rebornCount;
		}

		public int BonusDef {
			get {
				return this.CalBonusDef(this.RebornCountRP.Value);
			}
		}
		public int CalBonusDef(int rebornCount)
		{
			return this.IsEvolto5 ? 0 : (growth.lv_phydef(this.sd, this.Level) / 100 * this.sd.reincarnation_bonus) * rebornCount;
		}

		public int BonusMatk {
			get {
				return this.CalBonusMatk(this.RebornCountRP.Value);
			}
		}
		public int CalBonusMatk(int rebornCount)
		{
			return this.IsEvolto5 ? 0 : (growth.lv_magatk(this.sd, this.Level) / 100 * this.sd.reincarnation_bonus) * rebornCount;
		}

		public int BonusMdef {
			get {
				return this.CalBonusMdef(this.RebornCountRP.Value);
			}
		}
		public int CalBonusMdef(int rebornCount)
		{
			return this.IsEvolto5 ? 0 : (growth.lv_magdef(this.sd, this.Level) / 100 * this.sd.reincarnation_bonus) * rebornCount;
		}

		public int GrowthType {
			get {
				return this.sd.GrowthType();
			}
		}

		public string RaceName {
			get {
				// Throws if the race ID has no entry, since name is read from the lookup result.
				return DatapoolFinderEx.findById<Race, int>(DATAPOOL.ROOT.Race, sd.race).name;
			}
		}

		// ガーディアンの雇用日時
		public int bornStamp {
			get {
				if (this.gd as guardian_t is guardian_t) {
					var t = (guardian_t)this.gd;
					// Non-owned records report 0.
					return t.born_stamp;
				}
				return 0;
			}
		}

		// ガーディアンの性格タイプ
		public int PersonalId {
			get {
				return this.gd.PersonalType();
			}
		}

		private Personalitybonus personalBonus;
		// ガーディアンのPersonalityBonus
		public Datapool.Staticdata.Personalitybonus PersonalityBonus {
			get {
				// Looked up once per gd assignment. The gd setter nulls the cache so a new record
				// gets its own bonus.
				return this.personalBonus ?? (this.personalBonus = DatapoolFinderEx.findById<Personalitybonus, int>(DATAPOOL.ROOT.Personalitybonus, this.gd.PersonalType()));
			}
		}

		// ガーディアンのレベル
		public int Level {
			get {
				return this.gd.Level();
			}
		}

		// ガーディアンの Exp
		public int Exp {
			get {
				return this.gd.Exp();
			}
			// Only an owned guardian (guardian_t) keeps its own exp.
			set {
				((guardian_t)this.gd).exp = value;
			}
		}

		// ガーディアンの次のレベルの到達経験値
		public int NextExp {
			get {
				// Asks the static data for the total experience at which the next level starts.
				return this.sd.ToExp(this.Level + 1);
			}
		}

		// ガーディアンの次のレベルに到達するまでの経験値
		public int NecessaryExp {
			get {
				// At the level cap nothing remains. Otherwise it is the next threshold minus total
				// exp, e.g. 500 - 420 = 80.
				if (Level == LevelCap)
					return 0;
				var ret = NextExp - this.Exp;
				return ret;
			}
		}

		/**
		 * ガーディアン次レベルまで残り[]
		 */
		public string RemainExpText()
		{
			return TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, NecessaryExp);
		}

		// ガーディアンのレベルの上限
		public int LevelCap {
			get {
				return this.sd.levelcap;
			}
		}

		private int[] exptable;
		// レベルごとの到達経験値表
		public int[] ExpTable()
		{
			// Built once and cached. It takes the column for this growth type from each growth row
			// in enumeration order. As calclevel uses it, index n holds the total for reaching
			// level n+1.
			return this.exptable ?? (this.exptable = DATAPOOL.ROOT.Player_guardian_growth
				.Select((grow) => grow.Value.exp[this.GrowthType]).ToArray());
		}

		/*
		 * levelから経験値(total)を得る
		 */
		public int GetExp(int level) {
			// Returns 0 at the cap; otherwise index level, which is the total needed for level+1.
			return (level == LevelCap) ? 0 : this.ExpTable()[level];
		}

		/*
		 * 経験値(total)からLevelを求める
		 */
		public int ToLevel(int exp)
		{
			// Clamped to 1..levelcap so calclevel's lv-1 index stays at 0 or above.
			return Mathf.Clamp(this.sd.ToLevel(exp), 1, this.sd.levelcap);
		}

		public int LearnAbilityLevel(int abiNumber) {
			// Returns the unlock level while it is still above the current level, else -1, e.g.
			// unlock 20 at level 15 gives 20, at level 20 gives -1.
			if (this.unLockAbility[abiNumber] > this.Level) {
				return this.unLockAbility[abiNumber];
			}
			return -1;
		}

		// ガーディアンの出現地域ID
		public int homearea {
			get {
				return this.sd.home_area;
			}
		}

		// ガーディアンの図鑑のID
		public int bookId {
			get {
				return this.sd.dictionary_id;
			}
		}

		// 図鑑ID文字列で0詰めした5桁
		public string bookIdString {
			get {
				// Zero-pads to five digits, e.g. 42 becomes "00042".
				return this.bookId.ToString("00000");
			}
		}

		// このガーディアンが出会った事があるかどうか
		public bool isMeet {
			get {
				// Reads false while the picture-book data is not loaded.
				return DATAPOOL.ROOT.dictionary != null && DATAPOOL.ROOT.dictionary.encount.Contains(this.bookId);
			}
		}

		// このガーディアンを入手した事があるかどうか
		public bool isGet {
			get {
				return DATAPOOL.ROOT.dictionary != null && DATAPOOL.ROOT.dictionary.have.Contains(this.bookId);
			}
		}

		// このガーディアンに出会った数
		public int huntNum {
			get {
				return (DATAPOOL.ROOT.dictionary == null) ? 0 : DATAPOOL.ROOT.dictionary.huntNum(this.bookId);
			}
		}

		// 最後の報酬枠かどうか
		public bool huntNumCap {
			get {
				// True once the hunt count reaches the highest reward threshold, e.g. thresholds
				// 10, 30, 50 with 50 hunts. Max throws on an empty reward list.
				return this.sd.book_reward.Select((Player_guardian_book_reward t) => t.gettype).Max() <= this.huntNum;
			}
		}

		// 次のレベルの報酬までの数
		public string rewardLevelText {
			get {
				if (DATAPOOL.ROOT.dictionary == null)
					return null;
				var lv = DATAPOOL.ROOT.dictionary.huntRewardLevel(this.bookId);
				// huntRewardLevel is treated as 1-based, so level 2 reads book_reward[1] for its
				// threshold.
				if (lv == 0) {
					// まだなんの枠もない状態
					return null;
				}
				var huntNum = this.sd.book_reward[lv - 1].gettype;
				return TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_PICTUREBOOK_B_05, huntNum);
			}
		}

		// レア図鑑説明
		public string RareDropText {
			get {
				return this.sd.raredrop_item;
			}
		}

		// ガーディアン図鑑フレーバーテキスト説明
		public string FlavorText {
			get {
				return this.sd.flavor_text;
			}
		}

		public override string ToString()
		{
			// Evaluates nearly every member, so it needs both gd and sd set. It also recomputes
			// the stats, which rewrites the Add reactive properties.
			return string.Format("[PlayerGuardianInfo: gd={0}, Name={1}, uid={2}, sd={3}, isNull={4}, isHelper={5}, ID={6}, OriginID={7}, EvoID={8}, isLock={9}, isSelection={10}, isParty={11}, isRarityOver4={12}, Element={13}, uniqueId={14}, prefab3d={15}, tpsheet={16}, MaterialsID={17}, MaterialsNum={18}, tpsheetDummy={19}, MaxHp={20}, MaxLuck={21}, MaxAtk={22}, MaxDef={23}, MaxMagAtk={24}, MaxMagdef={25}, Rarity={26}, Race={27}, newAbility={28}, unLockAbility={29}, ExAbility={30}, AddMaxAtk={31}, AddMaxDef={32}, AddMaxHp={33}, AddMaxLuck={34}, AddMaxMagAtk={35}, AddMaxMagDef={36}, AddedMaxAtk={37}, AddedMaxDef={38}, AddedMaxHp={39}, AddedMaxLuck={40}, AddedMaxMagAtk={41}, AddedMaxMagDef={42}, GrowthType={43}, RaceName={44}, RebornCount={45}, bornStamp={46}, PersonalId={47}, PersonalityBonus={48}, Level={49}, Exp={50}, NextExp={51}, NecessaryExp={52}, LevelCap={53}, homearea={54}, bookId={55}, bookIdString={56}, isMeet={57}, isGet={58}, huntNum={59}, huntNumCap={60}, rewardLevelText={61}, RareDropText={62}, FlavorText={63}]", new object[] { this.gd, this.Name, this.uid, this.sd, this.isNull, this.isHelper, this.ID, this.OriginID, this.EvoID, this.isLock, this.isSelection, this.isParty, this.isRarityOver4, this.Element, this.uniqueId, this.prefab3d, this.tpsheet, this.MaterialsID, this.MaterialsNum, this.tpsheetDummy, this.MaxHp, this.MaxLuck, this.MaxAtk, this.MaxDef, this.MaxMagAtk, this.MaxMagdef, this.Rarity, this.Race, this.newAbility, this.unLockAbility, this.ExAbility, this.AddMaxAtk, this.AddMaxDef, this.AddMaxHp, this.AddMaxLuck, this.AddMaxMagAtk, this.AddMaxMagDef, this.AddedMaxAtk, this.AddedMaxDef, this.AddedMaxHp, this.AddedMaxLuck, this.AddedMaxMagAtk, this.AddedMaxMagDef, this.GrowthType, this.RaceName, this.RebornCountRP, this.bornStamp, this.PersonalId, this.PersonalityBonus, this.Level, this.Exp, this.NextExp, this.NecessaryExp, this.LevelCap, this.homearea, this.bookId, this.bookIdString, this.isMeet, this.isGet, this.huntNum, this.huntNumCap, this.rewardLevelText, this.RareDropText, this.FlavorText });
		}

		// infoから[レベル、現在の経験値、残りの経験値]を得る
		public int[] calclevel(int exp)
		{
			// レベルを得る
			var lv = this.ToLevel(exp);
			// 必要な経験値を求める
			// 今回の経験値 - そのレベルの到達経験値
			var curExp = exp - this.ExpTable()[lv -1];
			// (次レベル到達経験値 - 現レベル到達経験値)
			var needExp = this.ExpTable()[lv] - this.ExpTable()[lv - 1];
			// Trace with table {0,100,250} and exp 180: ToLevel gives 2, cur = 180-100 = 80, need
			// = 250-100 = 150, returning {2,80,150}.
			return new int[] { lv, curExp, needExp};
		}
	}

	/// <summary>
	/// Equality uses only the static guardian ID, so two owned copies of the same guardian compare
	/// equal. Null arguments throw.
	/// </summary>
	public class PlayerGuardianInfoComparatore : EqualityComparer<PlayerGuardianInfo>
	{
		public PlayerGuardianInfoComparatore()
		{
		}

		override public bool Equals(PlayerGuardianInfo x, PlayerGuardianInfo y)
		{
			return x.ID == y.ID;
		}

		override public int GetHashCode(PlayerGuardianInfo obj)
		{
			return obj.ID;
		}
	}

	/*
	 * ガーディアン上限ステートで表示するスクリーン
	 */
	public class PossessionGuardianOverDialog : ScreenBase
	{
		// 戻るボタン
		[SerializeField] private Button closeButton;
		//　ショップの移動ボタン
		[SerializeField] private Button shopButton;
		// ガーディアンの移動ボタン
		[SerializeField] private Button guardianButton;
		// 現在のガーディアン所持数と上限値表示テキスト
		[SerializeField] private Text guardianOverText;
		// システムテキスト
		[SerializeField] private Text guardianSystemText;

		protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// Each subscription is disposed with this dialog's GameObject via AddTo.
			this.closeButton.OnClickAsObservable().Subscribe((UniRx.Unit _) =>{
				SingletonBase<ScreenManager>.Instance.CloseDialog();
			}).AddTo(this.gameObject);

			// Closes the dialog only after the shop screen transition emits; SelectMany starts one
			// transition per click.
			this.shopButton.OnClickAsObservable()
				.SelectMany((UniRx.Unit _) => SingletonBase<ScreenManager>.Instance.SetNextScreen((int)SCREEN.HOME_SHOP)).
				Subscribe((UnityEngine.GameObject _) => {
					SingletonBase<ScreenManager>.Instance.CloseDialog();
				}).AddTo(this.gameObject);

			this.guardianButton.OnClickAsObservable()
				.SelectMany((UniRx.Unit _) => SingletonBase<ScreenManager>.Instance.SetNextScreen((int)SCREEN.MY_GUARDIAN)).
				Subscribe((UnityEngine.GameObject _) => {
					SingletonBase<ScreenManager>.Instance.CloseDialog();
				}).AddTo(this.gameObject);
			// Wiring is synchronous, so initialization completes in a single step.
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			// This dialog needs no server data before it opens.
			yield break;
		}
	}
}
