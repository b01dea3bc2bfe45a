/*
 * Defines static data record classes, each keyed by an ID through hasID (int) or, for Enemypattern
 * and Enemygroup, hasLID (long). Nearly all members are plain auto-properties, and Player_guardian
 * is the one class here with behaviour. Its all_ability lists the guardian's usable ability IDs,
 * and its thumbnail helpers build sprite and material names from the ID. Tpsheet and TpsheetIcon
 * store a thumbnail kind in a private field that Sprite and Material then read, so whichever of
 * the two ran last decides whether those return icon or box art.
 */
using System.Linq;

namespace Datapool.Staticdata {
	/// <summary>
	/// Every property is a plain auto-property with no checks, so array fields such as effect and
	/// debuf_rate stay null unless something assigns them.
	/// </summary>
	public class Ability: hasID {
		public int ID { get; set; }
		public string action_icon { get; set; }
		public int action_id { get; set; }
		public int awk_id { get; set; }
		public int awk_rate { get; set; }
		public int buff_icon { get; set; }
		public int consume_mp { get; set; }
		public int critical_rate { get; set; }
		public int[] debuf_rate { get; set; }
		public string description { get; set; }
		public string description_eng { get; set; }
		public int[] effect { get; set; }
		public int element { get; set; }
		public int guard_rate { get; set; }
		public int hitfx_disp_type { get; set; }
		public int hitfx_id { get; set; }
		public int invokefx_id { get; set; }
		public int is_passive { get; set; }
		public int is_special { get; set; }
		public int killer2race { get; set; }
		public int live { get; set; }
		public int magic { get; set; }
		public string name { get; set; }
		public string name_eng { get; set; }
		public int param_to { get; set; }
		public int proc { get; set; }
		public int series { get; set; }
		public int sp_camwork { get; set; }
		public int target { get; set; }
		public int trigger_type { get; set; }
		public int type { get; set; }
	}
	public class Abilitytarget:hasID {
		public int ID { get; set; }
		public int enemy_fix { get; set; }
		public int enemy_rndm { get; set; }
		public int friend_dead { get; set; }
		public int friend_fixed { get; set; }
		public int friend_rndm { get; set; }
		public string name { get; set; }
		public int self { get; set; }
		public int spotted { get; set; }
	}
	public class Areawave: hasID {
		public int ID { get; set; }
		public Areawave_wv[] wv { get; set; }
	}
	/// <summary>
	/// Its reward arrays use the same names as the eight reward arrays of
	/// battlesysteminit_reward_UU_t.
	/// </summary>
	public class Areainfo: hasID {
		public int ID { get; set; }
		public string boss_bgm { get; set; }
		public string boss_name { get; set; }
		public string boss_name_eng { get; set; }
		public int first_exp { get; set; }
		public Areainfo_first_reward[] first_reward { get; set; }
		public Areainfo_first_sp_reward[] first_sp_reward { get; set; }
		public int gold { get; set; }
		public Areainfo_hst_reward[] hst_reward { get; set; }
		public int is_event { get; set; }
		public int is_visible { get; set; }
		public Areainfo_luck_reward[] luck_reward { get; set; }
		public Areainfo_luckb_reward[] luckb_reward { get; set; }
		public int map_id { get; set; }
		public int map_n_id { get; set; }
		public string name { get; set; }
		public string name_eng { get; set; }
		public Areainfo_nc_reward[] nc_reward { get; set; }
		public string normal_bgm { get; set; }
		public Areainfo_reward[] reward { get; set; }
		public Areainfo_sp_reward[] sp_reward { get; set; }
		public int speed_turn { get; set; }
		public int stage_id { get; set; }
	}
	/// <summary>
	/// Implements hasLID, so its ID is a long rather than the int used by most records here.
	/// </summary>
	public class Enemypattern: hasLID {
		public long ID { get; set; }
		public Enemypattern_wave[] wave { get; set; }
	}
	/// <summary>
	/// Adds behaviour on top of its static fields: ability listing, thumbnail and material lookup
	/// keyed by ID, and treasure box art chosen by rarity.
	/// </summary>
	public class Player_guardian:hasID,IReward {
		/// <summary>
		/// Thumbnail kind last set by Tpsheet or TpsheetIcon. Sprite and Material branch on it, so
		/// calls on the same instance change each other's results.
		/// </summary>
		private Codex.GuardianThumnailType type;

		/// <summary>
		/// Lazily yields ability IDs in three groups: each ability[ii] whose ability_learn_lv[ii]
		/// is at or below level, then special_skill if it is nonzero, then each positive passive.
		/// Example: ability {101, 102, 0}, ability_learn_lv {1, 50, 1}, level 30, special_skill 500
		/// and passive null give 101, then 500. The loop runs over ability_learn_lv, so both arrays
		/// must be non-null and ability must be at least as long. Because this is an iterator, a
		/// failure only surfaces once the result is enumerated.
		/// </summary>
		internal System.Collections.Generic.IEnumerable<int> all_ability (int level = 99)
		{
			for (int ii = 0; ii < ability_learn_lv.Length; ii++) {
				if (ability_learn_lv [ii] <= level) {
					// Zero or negative entries are skipped even when the level has been reached.
					if (ability [ii] > 0) {
						yield return ability [ii];
					}
				}
			}
			// Unlike the other two groups, only zero is excluded here, so a negative special_skill
			// is still yielded.
			if (special_skill != 0) {
				yield return special_skill;
			}
			// passive may be null, and this check lets such a guardian still list its other
			// abilities.
			if (passive != null) {
				foreach (var a in passive) {
					if (a > 0) {
						yield return a;
					}
				}
			}
			yield break;
		}

		public int ItemId ()
		{
			return ID;
		}

		/// <summary>
		/// Sets type to Box before the lookup, so a later Sprite or Material call returns box art.
		/// The loader gets a one-element ID array and the first sheet name is taken, or null if it
		/// yields none.
		/// </summary>
		public string Tpsheet ()
		{
			type = Codex.GuardianThumnailType.Box;
			return Codex.ThumbnailSpriteBatchLoader.GetGuardianThumnailSpriteSheetName (new int[] {ItemId ()}, type).FirstOrDefault ();
		}

		/// <summary>
		/// Same lookup as Tpsheet but with Icon, which switches Sprite and Material over to the
		/// icon assets.
		/// </summary>
		public string TpsheetIcon ()
		{
			type = Codex.GuardianThumnailType.Icon;
			return Codex.ThumbnailSpriteBatchLoader.GetGuardianThumnailSpriteSheetName (new int[] {ItemId ()}, type).FirstOrDefault ();
		}

		/// <summary>
		/// Pads the ID to at least five digits: ID 42 gives guardian_icon_00042, while ID 123456
		/// keeps all six digits as guardian_icon_123456.
		/// </summary>
		private string IconName() {
			string str;
			int Id;
			str = "guardian_icon_";
			Id = this.ID;
			return (str + Id.ToString ("D5"));
		}

		/// <summary>
		/// Falls back to the ID-zero icon when the sprite for this ID isn't found. If that fallback
		/// is also missing, null is returned.
		/// </summary>
		public UnityEngine.Sprite thumbnail() {
			UnityEngine.Sprite spr;
			spr = Codex.SpriteLoader.loadSprite (this.IconName ());
			if (spr == null) {
				spr = Codex.SpriteLoader.loadSprite ("guardian_icon_00000");
			}
			return spr;
		}

		/// <summary>
		/// Same padding as IconName with the guardian_box_ prefix, so ID 7 gives
		/// guardian_box_00007.
		/// </summary>
		private string BoxName() {
			string str;
			int Id;
			str = "guardian_box_";
			Id = this.ID;
			return (str + Id.ToString ("D5"));
		}

		/// <summary>
		/// Mirrors thumbnail with box sprites and the ID-zero box fallback.
		/// </summary>
		public UnityEngine.Sprite boxThumbnail() {
			UnityEngine.Sprite spr;
			spr = Codex.SpriteLoader.loadSprite (this.BoxName ());
			if (spr == null) {
				spr = Codex.SpriteLoader.loadSprite ("guardian_box_00000");
			}
			return spr;
		}

		/// <summary>
		/// Only Icon picks the icon sprite. Orb, Box and any other value of type get the box
		/// sprite.
		/// </summary>
		public UnityEngine.Sprite Sprite() {
			switch (type) {
			case Codex.GuardianThumnailType.Icon:
				return this.thumbnail ();
			case Codex.GuardianThumnailType.Orb:
			case Codex.GuardianThumnailType.Box:
			default:
				return this.boxThumbnail ();
			}
		}

		/// <summary>
		/// Branches exactly like Sprite, so the material comes from the same name family as the
		/// sprite for a given type. It does not follow the sprite's fallback to ID zero.
		/// </summary>
		public UnityEngine.Material Material ()
		{
			switch (type) {
			case Codex.GuardianThumnailType.Icon:
				return Codex.SpriteLoader.MaskMat (this.IconName ());
			case Codex.GuardianThumnailType.Orb:
			case Codex.GuardianThumnailType.Box:
			default:
				return Codex.SpriteLoader.MaskMat (this.BoxName ());
			}
		}

		/// <summary>
		/// Ignores type and always uses the icon name, unlike Material.
		/// </summary>
		public UnityEngine.Material IconMaterial ()
		{
			return Codex.SpriteLoader.MaskMat (this.IconName ());
		}

		public UnityEngine.Material BoxMaterial ()
		{
			return Codex.SpriteLoader.MaskMat (this.BoxName ());
		}

		public string Name ()
		{
			return this.name;
		}
		
		/// <summary>
		/// Maps rarity to box art: 1 and 2 give Black, 3 gives Silver, 4 gives Gold, and 6 or any
		/// other value, including 5 and 0, falls to Rainbow. isLarge and isStageDrop are passed
		/// unchanged to the chosen TREASURE_DEFINE method.
		/// </summary>
		public UnityEngine.Sprite TreasureBox (bool isLarge, bool isStageDrop = false)
		{
			switch (this.rarity)
			{
			case 1:
			case 2:
				return TREASURE_DEFINE.Black (isLarge, isStageDrop);
			case 3:
				return TREASURE_DEFINE.Silver (isLarge, isStageDrop);
			case 4:
				return TREASURE_DEFINE.Gold (isLarge, isStageDrop);
			case 6:
			default:
				return TREASURE_DEFINE.Rainbow (isLarge, isStageDrop);
			}
		}

		/// <summary>
		/// ID also drives ItemId, IconName and BoxName, so changing it changes every sprite and
		/// material name this class produces.
		/// </summary>
		public int ID { get; set; }
		public int[] ability { get; set; }
		/// <summary>
		/// all_ability reads this index by index against ability, so the two arrays must line up
		/// one-to-one.
		/// </summary>
		public int[] ability_learn_lv { get; set; }
		public int[] abnregist { get; set; }
		public int[] atkmagnify { get; set; }
		public Player_guardian_book_reward[] book_reward { get; set; }
		public int deathregist { get; set; }
		public int dictionary_id { get; set; }
		public int element { get; set; }
		public int evo_id { get; set; }
		public int[] evo_material { get; set; }
		public int[] evo_material_value { get; set; }
		public int exchange_point { get; set; }
		public string flavor_text { get; set; }
		public string flavor_text_eng { get; set; }
		public string g_icon { get; set; }
		public int[] gear_equip_reincarnation { get; set; }
		public int[] gear_lv { get; set; }
		public int growth { get; set; }
		public int home_area { get; set; }
		public int levelcap { get; set; }
		public int maxatk { get; set; }
		public int maxatk_mgs { get; set; }
		public int maxdef { get; set; }
		public int maxdef_mgs { get; set; }
		public int maxhp { get; set; }
		public int maxhp_mgs { get; set; }
		public int maxluck { get; set; }
		public int maxluck_mgs { get; set; }
		public int maxmagatk { get; set; }
		public int maxmagatk_mgs { get; set; }
		public int maxmagdef { get; set; }
		public int maxmagdef_mgs { get; set; }
		public int maxmp { get; set; }
		public int maxsp { get; set; }
		public int minatk { get; set; }
		public int mindef { get; set; }
		public int minhp { get; set; }
		public int minluck { get; set; }
		public int minmagatk { get; set; }
		public int minmagdef { get; set; }
		public string name { get; set; }
		public string name_eng { get; set; }
		public int origin_id { get; set; }
		public int[] passive { get; set; }
		public int personality { get; set; }
		public string prefab { get; set; }
		public string prefab_series_name { get; set; }
		public int race { get; set; }
		public string rare_msg { get; set; }
		public string rare_msg_eng { get; set; }
		public string raredrop_item { get; set; }
		public string raredrop_item_eng { get; set; }
		public int rarity { get; set; }
		public int reincarnation_bonus { get; set; }
		public int roll { get; set; }
		public int special_skill { get; set; }
		public int visible { get; set; }
		public int voice { get; set; }
	}
	public class Personalitybonus: hasID {
		public int ID { get; set; }
		public int at { get; set; }
		public int battlestart_mp_bonus { get; set; }
		public int battlestart_sp_bonus { get; set; }
		public int bonus_type { get; set; }
		public int bonus_value { get; set; }
		public int df { get; set; }
		public string explain { get; set; }
		public string explain_eng { get; set; }
		public int hp { get; set; }
		public int luck { get; set; }
		public int mat { get; set; }
		public int mdf { get; set; }
		public string name { get; set; }
		public string name_eng { get; set; }
		public int reincarnation { get; set; }
	}
	/// <summary>
	/// EnemyGuardian.instantiate reads this record, copying abnregist, atkmagnify, angry.rule and
	/// angry.limit into the battle unit. angry must be set for that call to succeed.
	/// </summary>
	public class Enemy_guardian: hasID {
		public int ID { get; set; }
		public int[] ability { get; set; }
		public int[] abnregist { get; set; }
		public Enemy_guardian_act[] act { get; set; }
		public Enemy_guardian_angry angry { get; set; }
		public int[] atkmagnify { get; set; }
		public int bosscam_mindis { get; set; }
		public int break_parts { get; set; }
		public int deathregist { get; set; }
		public int element { get; set; }
		public string g_icon { get; set; }
		public float g_scale { get; set; }
		public int get_exp { get; set; }
		[System.Obsolete("削除")]
		public int growth { get; set; }
		public int is_boss { get; set; }
		[System.Obsolete("削除")]
		public int levelcap { get; set; }
		public int maxatk { get; set; }
		public int maxdef { get; set; }
		public int maxget_exp { get; set; }
		public int maxhp { get; set; }
		public int maxlevel { get; set; }
		public int maxmagatk { get; set; }
		public int maxmagdef { get; set; }
		[System.Obsolete("削除")]
		public int maxsp { get; set; }
		public int minlevel { get; set; }
		public string name { get; set; }
		public string name_eng { get; set; }
		public int newatk { get; set; }
		public int newdef { get; set; }
		public int newhp { get; set; }
		[System.Obsolete("削除")]
		public int newluck { get; set; }
		public int newmagatk { get; set; }
		public int newmagdef { get; set; }
		public int pasvab { get; set; }
		public Enemy_guardian_pause pause { get; set; }
		public string prefab { get; set; }
		public int q_gd_id { get; set; }
		public int race { get; set; }
		public int rarity { get; set; }
		public int voice { get; set; }
	}
	/// <summary>
	/// Like Enemypattern, keyed by a long ID. by0 to by3 each use their own drop entry type, so
	/// entries of the four lists can't be mixed up.
	/// </summary>
	public class Enemygroup: hasLID {
		public long ID { get; set; }
		public Enemygroup_by0[] by0 { get; set; }
		public Enemygroup_by1[] by1 { get; set; }
		public Enemygroup_by2[] by2 { get; set; }
		public Enemygroup_by3[] by3 { get; set; }
		public int[] e { get; set; }
		public int[] el { get; set; }
	}
	public class Item: hasID {
		public int ID { get; set; }
		public int hp_volume { get; set; }
		[System.Obsolete("削除")]
		public string item_image { get; set; }
		[System.Obsolete("削除")]
		public int item_type { get; set; }
		public int method { get; set; }
		public int money_volume { get; set; }
		public int mp_volume { get; set; }
		public int orb_volume { get; set; }
		public string prefab_name { get; set; }
	}
	public class Stagelist: hasID {
		public int ID { get; set; }
		public int area_id { get; set; }
		public int clear_limit_num { get; set; }
		public Stagelist_gdexp[] gdexp { get; set; }
		public int is_night { get; set; }
		public int map_id { get; set; }
		public string name { get; set; }
		public string name_eng { get; set; }
		public int not_continue { get; set; }
		public int[] open_id2 { get; set; }
		public int[] open_id { get; set; }
		public int[] open_or_id { get; set; }
		public int[] open_type { get; set; }
		public int priority { get; set; }
		public int recommend_lv { get; set; }
		public int ticket { get; set; }
		public int use_stamina { get; set; }
		public int[] zako_enemy_icon { get; set; }
	}
	public class Sd_define: hasID {
		public int ID { get; set; }
		public int ap_recovery_interval { get; set; }
		public int battle_timescale_x4 { get; set; }
		public int game_time_offset { get; set; }
		public int helper_cache_interval { get; set; }
		public int helper_cache_max { get; set; }
		public int helper_list_battle_num { get; set; }
		public int helper_list_interval { get; set; }
		public int helper_list_rank_range { get; set; }
		public int helper_list_reserve_num { get; set; }
		public int helper_list_select_num { get; set; }
		public int helper_list_view_friend_num { get; set; }
		public int helper_list_view_num { get; set; }
		public int multi_other_player_wait_sec { get; set; }
		public int player_name_cooltime_min { get; set; }
		public int tutorial_gacha_ticket_id { get; set; }
	}
	public class Gear_proc: hasID {
		public int ID { get; set; }
		public int ability_param { get; set; }
		public int ability_proc { get; set; }
		public int abs_value { get; set; }
		public string describe { get; set; }
		public string describe_eng { get; set; }
		public int proc { get; set; }
		public int[] rank_threshold { get; set; }
		public int trigger_type { get; set; }
	}
	/// <summary>
	/// Adds a useab ID list to the SDX_enemyroutine base. Enemy_guardian holds an array of these in
	/// act.
	/// </summary>
	public class Enemy_guardian_act: SDX_enemyroutine {
		public int[] useab { get; set; }
	}
	/// <summary>
	/// Its rule and limit become EnemyGuardian.angryrule and l_ac when a battle enemy is
	/// instantiated.
	/// </summary>
	public class Enemy_guardian_angry: SDX_enemyroutine {
		public int limit { get; set; }
		public int rule { get; set; }
		public int[] useab { get; set; }
	}
}
