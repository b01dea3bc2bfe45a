/*
 * Holds one shared store of client data, reached through the static ROOT instance: server response
 * fields, battle records, and master-data tables keyed by string. safeupdateDP merges another
 * DATAPOOL into this one. Most fields are copied only when the source value is non-null, so a
 * response that leaves a field out keeps the earlier value in place. Three int fields are copied
 * every time. Several tables appear twice, as a read-only getter that forwards to an
 * Obsolete-marked settable property, and the merge writes through the settable one. Battle logs,
 * caches, quest info, matchSetting and error are never touched by the merge, so only direct
 * assignment changes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Codex.Quest;
using Codex;
using Codex.Matching;

public class DATAPOOL {
    public const string gsvrev = @"10626:e02ad70e9eb6";
	/// <summary>
	/// Not initialised here, so it is null until a caller assigns a list. safeupdateDP never copies
	/// it, so merging another instance does not replace it.
	/// </summary>
	public List<PlayerGuardianInfo> haveGuardians;
	
    /// <summary>
    /// Created with every instance and never reassigned in the shown code. stageId reads and writes
    /// through it, so this object holds the stage id. safeupdateDP does not copy it, so a merged
    /// source's stageId is not carried over.
    /// </summary>
    public MatchingSetting matchSetting = new MatchingSetting();


    // 大型トロフィーランキング
    public ranking_type_t cacheTrophyRanking {
        // Kept apart from ranking_trophy, which safeupdateDP overwrites whenever a source supplies
        // one. This property is never touched by the merge, so it keeps whatever a caller stored
        // until it is set directly.
        get;
        set;
    }

    // 大型イベントランキング
    public ranking_type_t cacheEventRanking {
        // Like cacheTrophyRanking, this is separate from ranking_event and outside the merge, so a
        // later response with an event ranking does not change it.
        get;
        set;
    }

    // ルート情報
    public TmxMap stageRouteData {
        // Not copied by safeupdateDP, so route data set on ROOT stays until it is assigned again.
        get;
        set;
    }

    // 所持しているクエストクリア情報
    public QuestClearedInfo questClearInfo {
        // questClearInfo and questReceives are not merged, unlike the raw quest_clear and
        // quest_receive fields further down. Code that changes the raw fields must update these
        // separately if they need to match.
        get;
        set;
    }

    // 所持しているクエスト受注情報
    public QuestReceives questReceives {
        get;
        set;
    }

	/// <summary>
	/// Built once by the static initializer when the class is first used. ROOT has only a getter,
	/// so this instance is never replaced, but each of its fields can be overwritten, either
	/// directly or by merging another instance with safeupdateDP.
	/// </summary>
	static DATAPOOL root = new DATAPOOL();
	/// <summary>
	/// Unlike gsvrev, this is a static field and not const, so it can be reassigned at runtime, and
	/// the change is seen through every instance.
	/// </summary>
	public static string protocol_version = @"6123:06934ad13c933ff386e994469dd826a2022c2d87";
    /// <summary>
    /// The battle-related properties from here to battleresult are not part of safeupdateDP. They
    /// change only when something assigns them directly.
    /// </summary>
    public jalraren.battle.v20150427.SingleTurnbattleLogs resumedata { get; set; }
    public jalraren.battle.v20150427.SingleTurnbattleLogs.currentGuardianState[] player_after { get; set; }
    public jalraren.battle.v20150427.getAfterResponse getAfter { get; set; }
    /// <summary>
    /// Reads and writes go straight to matchSetting.stageId, so the value lives in matchSetting and
    /// not in this class. Because matchSetting is a public field, setting it to null makes both
    /// accessors throw NullReferenceException.
    /// </summary>
    public int stageId { get { return matchSetting.stageId; } set { matchSetting.stageId = value; } }
    /// <summary>
    /// Only reads the static root, so every caller of ROOT gets the same object.
    /// </summary>
    public static DATAPOOL ROOT { get { return root; } }
    public jalraren.battle.v20150427.itemCatchResponse dropresult { get; set; }
    public jalraren.battle.v20150427.SingleTurnbattleLogs battlelog { get; set; }
    public jalraren.battle.v20150427.ResultInfo battleresult { get; set; }
    /// <summary>
    /// safeupdateDP never copies error, so an error carried by a merged source stays on that source
    /// and does not reach ROOT.
    /// </summary>
    public JsonResponse.Error error { get; set; }
    
	// 互換対応 APIサーバーから
	public string appver { get; set; }
	/// <summary>
	/// Like appver, this string is replaced only when the source of a merge has a non-null value,
	/// so an empty string from a source still overwrites it.
	/// </summary>
	public string dataver { get; set; }
    public string sid { get; set; }
    public string uid { get; set; }
    public string name { get; set; }
    /// <summary>
    /// The property shares its name with its type. In the merge, src.result_code and result_code
    /// refer to this property. The separate Result_code dictionary is a different member.
    /// </summary>
    public result_code result_code { get; set; }
	public maintenance_t maintenance { get; set; }
	public Datapool.Staticdata.userdata_t userdata { get; set; }
    /// <summary>
    /// Because safeupdateDP skips null sources, a response with no guardian data leaves the
    /// previously received list in place rather than clearing it.
    /// </summary>
    public List<guardian_t> guardian { get; set; } // 差分データがなかった場合はnullになる
	/// <summary>
	/// The _change and _delete arrays are replaced as a whole by the merge and never appended to. A
	/// newer non-null array replaces the old one, while a response without one leaves the older
	/// array visible.
	/// </summary>
	public guardian_t[] guardian_change { get; set; }
	public String[] guardian_delete { get; set; }
    public List<item_gear_t> item_gear { get; set; } // 差分データがなかった場合はnullになる
	public item_gear_t[] item_gear_change { get; set; }
    public List<item_guardian_t> item_guardian { get; set; } // 差分データがなかった場合はnullになる
	public item_guardian_t[] item_guardian_change { get; set; }
    public List<item_stone_t> item_stone { get; set; } // 差分データがなかった場合はnullになる
	public item_stone_t[] item_stone_change { get; set; }
    public List<item_ticket_t> item_ticket { get; set; } // 差分データがなかった場合はnullになる
	public item_ticket_t[] item_ticket_change { get; set; }
    public List<item_func_t> item_func { get; set; } // 差分データがなかった場合はnullになる
	public item_func_t[] item_func_change { get; set; }
	
	/// <summary>
	/// A single object, merged like the other reference fields: overwritten only when the source
	/// has one.
	/// </summary>
	public dictionary_t dictionary { get; set; }
    public List<map_t> map { get; set; } // 差分データがなかった場合はnullになる
	public map_t[] map_change { get; set; }
	
	/// <summary>
	/// quest_clear, quest_receive, quest_receive_change and quest_receive_delete are merged one by
	/// one. A response carrying only changes leaves the full quest_receive array from an earlier
	/// merge untouched.
	/// </summary>
	public quest_clear_t quest_clear { get; set; }
	public quest_receive_t[] quest_receive { get; set; }
	public quest_receive_t[] quest_receive_change { get; set; }
	public int[] quest_receive_delete { get; set; }
	
	public helper_t helper { get; set; }
	public playerskill_t playerskill { get; set; }
	/// <summary>
	/// Replaced as a whole by the merge. A response without changes leaves the previous array in
	/// place instead of emptying it.
	/// </summary>
	public battleresult_userdata_changes_t[] userdata_changes { get; set; }
	public notice_badge_t notice_badge { get; set; }
	public room_response_t my_roominfo { get; set; }
	public response_wantedroom_t[] roomsearch_result { get; set; }
	public goodbye_t goodbye { get; set; }
	public maybe_quest_drops_t[] maybe_quest_drops { get; set; }
    public List<gear_t> gear { get; set; } // 差分データがなかった場合はnullになる
	public gear_t[] gear_change { get; set; }
	public String[] gear_delete { get; set; }
    public presentbox_enum_t presentbox_enum { get; set; }
    public presentbox_open_result_t presentbox_open { get; set; }
    public ranking_type_t ranking_trophy { get; set; }
    public ranking_type_t ranking_event { get; set; }
    public ranking_event_point_t ranking_event_point { get; set; }
    /// <summary>
    /// As with the other list fields, a null trophy list is skipped by the merge. new_trophy,
    /// however, is replaced whenever the source has any array, including an empty one.
    /// </summary>
    public List<trophy_t> trophy { get; set; } // 差分データがなかった場合はnullになる
	public int[] new_trophy { get; set; }
    public reward_t[] reward { get; set; }
    public stage_result_t stage_result { get; set; }
	public friend_t[] friend { get; set; }
    public friend_order_t[] friend_order { get; set; }
    public friend_receive_t[] friend_receive { get; set; }
    public friend_t[] searchfid { get; set; }
	public friend_t[] friend_change { get; set; }
	public friend_order_t[] friend_order_change { get; set; }
	public String[] friend_delete { get; set; }
	public String[] friend_order_delete { get; set; }
    public gacha_next_rares_t[] gacha_next_rares { get; set; }
    public gacha_backlog_items_t[] gacha_backlog { get; set; }
    public gacha_lottery_t gacha_lottery {get;set;}
    /// <summary>
    /// Unlike the reference fields, this int is copied by safeupdateDP every time. A source that
    /// never set it resets the value here to 0.
    /// </summary>
    public int allow_today_gacha { get; set; }
    public book_reward_complete_t[] book_reward_complete { get; set; }
	public exchange_t exchange { get; set; }
    public helper_lend_history_t[] helper_lend_history { get; set; }
    public information_get_t information_get { get; set; }
    public information_detail_get_t information_detail_get { get; set; }
    public battleresult_t battlefinish { get; set; }
    public quest_otukai_progress_t[] quest_otukai_progress { get; set; }
    public battlesysteminit_t battleinit { get; set; }
    public people_get_t people_get { get; set; }
	public uselimit_t uselimit { get; set; }
    public nativetoken_t nativetoken { get; set; }
    public loginbonus_get_t[] loginbonus_get { get; set; }
    public battle_resume_t battle_resume { get; set; }
    public helper_friendpoint_get_t helper_friendpoint_get { get; set; }
    /// <summary>
    /// Also copied on every merge, so a source with the default 0 clears a previously stored count.
    /// </summary>
    public int notice_friend_request { get; set; }
    /// <summary>
    /// Copied on every merge as well, so after merging, this holds the source's value, including 0.
    /// </summary>
    public int bridgeTransId { get; set; }
    /// <summary>
    /// A string, so the merge treats it like the reference fields: skipped when null, copied
    /// otherwise, even when empty.
    /// </summary>
    public String locale_price { get; set; }
    public purchase_commit_t purchase_commit { get; set; }

    // staticdata利用時に必要になるプロパティ
    public Dictionary<string, Datapool.Staticdata.Playername> Playername
    {
        get { return PlayerNames; }
    }
    /// <summary>
    /// The Obsolete attribute makes the compiler warn on any use of PlayerNames and point to
    /// Playername. Playername has no setter, so assigning still has to go through PlayerNames, and
    /// safeupdateDP does exactly that. Each forwarding pair below follows the same pattern.
    /// </summary>
    [Obsolete("Playername")]
    public Dictionary<string, Datapool.Staticdata.Playername> PlayerNames { get; set; }

    /// <summary>
    /// Reads CameraWork on every access, so it always reflects the latest assignment or merge, with
    /// no copy kept.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Camerawork> Camerawork
    {
        get { return CameraWork; }
    }
    [Obsolete("Camerawork")]
    public Dictionary<string, Datapool.Staticdata.Camerawork> CameraWork { get; set; }

    /// <summary>
    /// Forwards to EnemyGroup. A merge that replaces EnemyGroup is seen here at once.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Enemygroup> Enemygroup
    {
        get { return EnemyGroup; }
    }
    [Obsolete("Enemygroup")]
    public Dictionary<string, Datapool.Staticdata.Enemygroup> EnemyGroup { get; set; }

    /// <summary>
    /// Effect has no forwarding alias, so it is both read and written under this single name.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Effect> Effect { get; set; }

    public Dictionary<string, Datapool.Staticdata.Enemypattern> Enemypattern
    {
        get { return EnemyPattern; }
    }
    [Obsolete("Enemypattern")]
    public Dictionary<string, Datapool.Staticdata.Enemypattern> EnemyPattern { get; set; }

    public Dictionary<string, Datapool.Staticdata.Hiteffect> Hiteffect
    {
        get { return HitEffect; }
    }
    [Obsolete("Hiteffect")]
    public Dictionary<string, Datapool.Staticdata.Hiteffect> HitEffect { get; set; }

    /// <summary>
    /// Hiteffectparameter has no alias, unlike Hiteffect just above.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Hiteffectparameter> Hiteffectparameter { get; set; }

    /// <summary>
    /// The property name differs from the element type Model3dbgcolorcurrection. The merge uses the
    /// property name.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Model3dbgcolorcurrection> BgColorCurrection { get; set; }

    /// <summary>
    /// Forwards to Abilities. The plural name is the obsolete one, and the merge copies through it.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Ability> Ability
    {
        get { return Abilities; }
    }
    [Obsolete("Ability")]
    public Dictionary<string, Datapool.Staticdata.Ability> Abilities { get; set; }

    /// <summary>
    /// Player_guardian reads PlayerGuardians. Enemy_guardian below reads EnemyGuardians in the same
    /// way.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Player_guardian> Player_guardian
    {
        get { return PlayerGuardians; }
    }
    [Obsolete("Player_guardian")]
    public Dictionary<string, Datapool.Staticdata.Player_guardian> PlayerGuardians { get; set; }

    public Dictionary<string, Datapool.Staticdata.Enemy_guardian> Enemy_guardian
    {
        get { return EnemyGuardians; }
    }
    [Obsolete("Enemy_guardian")]
    public Dictionary<string, Datapool.Staticdata.Enemy_guardian> EnemyGuardians { get; set; }

    /// <summary>
    /// Areainfo and Areawave forward to AreaInfo and AreaWave, the Obsolete-marked setters that the
    /// merge writes.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Areainfo> Areainfo
    {
        get { return AreaInfo; }
    }
    [Obsolete("Areainfo")]
    public Dictionary<string, Datapool.Staticdata.Areainfo> AreaInfo { get; set; }

    public Dictionary<string, Datapool.Staticdata.Areawave> Areawave
    {
        get { return AreaWave; }
    }
    [Obsolete("Areawave")]
    public Dictionary<string, Datapool.Staticdata.Areawave> AreaWave { get; set; }

    /// <summary>
    /// GuardianAction has no alias, and its name differs from the element type
    /// Model3dguardianaction.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Model3dguardianaction> GuardianAction { get; set; }

    /// <summary>
    /// Forwards to Items, the last of the alias pairs. Every table from Stagelist on is a single
    /// plain property.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Item> Item
    {
        get { return Items; }
    }
    [Obsolete("Item")]
    public Dictionary<string, Datapool.Staticdata.Item> Items { get; set; }

    /// <summary>
    /// Each table from here down is replaced as a whole by safeupdateDP when the source has one.
    /// Entries are never merged key by key.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Stagelist> Stagelist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Maplist> Maplist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Arealist> Arealist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Treasurelist> Treasurelist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Rpcmessage> Rpcmessage { get; set; }

    public Dictionary<string, Datapool.Staticdata.Abilitytarget> Abilitytarget { get; set; }

    public Dictionary<string, Datapool.Staticdata.Passiveexplain> Passiveexplain { get; set; }

    public Dictionary<string, Datapool.Staticdata.Screensetting> Screensetting { get; set; }

    public Dictionary<string, Datapool.Staticdata.Spritesheet> Spritesheet { get; set; }

    public Dictionary<string, Datapool.Staticdata.Playerrank> Playerrank { get; set; }

    public Dictionary<string, Datapool.Staticdata.Playerguardian_orb> Playerguardian_orb { get; set; }

    public Dictionary<string, Datapool.Staticdata.Magicstone> Magicstone { get; set; }

    public Dictionary<string, Datapool.Staticdata.Player_guardian_growth> Player_guardian_growth { get; set; }

    public Dictionary<string, Datapool.Staticdata.Race> Race { get; set; }

    public Dictionary<string, Datapool.Staticdata.Personalitybonus> Personalitybonus { get; set; }

    public Dictionary<string, Datapool.Staticdata.Battlefieldsetting> Battlefieldsetting { get; set; }

    public Dictionary<string, Datapool.Staticdata.Guardianhome> Guardianhome { get; set; }

    public Dictionary<string, Datapool.Staticdata.Roomrule> Roomrule { get; set; }

    public Dictionary<string, Datapool.Staticdata.Otukailist> Otukailist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Questlist> Questlist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Timemanagement> Timemanagement { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ticket> Ticket { get; set; }

    public Dictionary<string, Datapool.Staticdata.Questitem> Questitem { get; set; }

    public Dictionary<string, Datapool.Staticdata.Normalitem> Normalitem { get; set; }

    public Dictionary<string, Datapool.Staticdata.Gacha_group> Gacha_group { get; set; }

    public Dictionary<string, Datapool.Staticdata.Homebanner> Homebanner { get; set; }

    public Dictionary<string, Datapool.Staticdata.Gacha_title> Gacha_title { get; set; }

    public Dictionary<string, Datapool.Staticdata.Expbonus> Expbonus { get; set; }

    public Dictionary<string, Datapool.Staticdata.Dialogcommon> Dialogcommon { get; set; }

    public Dictionary<string, Datapool.Staticdata.Functionitem> Functionitem { get; set; }

    public Dictionary<string, Datapool.Staticdata.Gacha_rarity_rate> Gacha_rarity_rate { get; set; }

    public Dictionary<string, Datapool.Staticdata.Magicstoneexchange> Magicstoneexchange { get; set; }

    /// <summary>
    /// Result_code holds master data keyed by string. It is separate from the result_code property
    /// of the same-named type above.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Result_code> Result_code { get; set; }

    public Dictionary<string, Datapool.Staticdata.Sd_define> Sd_define { get; set; }

    public Dictionary<string, Datapool.Staticdata.Cloudsetting> Cloudsetting { get; set; }

    public Dictionary<string, Datapool.Staticdata.Helper_friendpoint> Helper_friendpoint { get; set; }

    public Dictionary<string, Datapool.Staticdata.Shop_sell> Shop_sell { get; set; }

    public Dictionary<string, Datapool.Staticdata.Shopbanner> Shopbanner { get; set; }

    public Dictionary<string, Datapool.Staticdata.Loginbonus_group> Loginbonus_group { get; set; }

    public Dictionary<string, Datapool.Staticdata.Starter_item> Starter_item { get; set; }

    public Dictionary<string, Datapool.Staticdata.Bgm> Bgm { get; set; }

    public Dictionary<string, Datapool.Staticdata.Se> Se { get; set; }

    public Dictionary<string, Datapool.Staticdata.Voice> Voice { get; set; }

    /// <summary>
    /// A two-level table: the outer key selects an inner dictionary, which is then keyed by string.
    /// The merge replaces the whole outer dictionary, so a source carrying it drops every inner
    /// dictionary that was held before.
    /// </summary>
    public Dictionary<string, Dictionary<string, Datapool.Staticdata.Loginbonus_catalog_dict>> Loginbonus_catalog_dict { get; set; }

    public Dictionary<string, Datapool.Staticdata.Gear_proc> Gear_proc { get; set; }

    public Dictionary<string, Datapool.Staticdata.Firstmeeting_bonus> Firstmeeting_bonus { get; set; }

    /// <summary>
    /// The only table whose value type is not in Datapool.Staticdata. It is merged like the others.
    /// </summary>
    public Dictionary<string, InvokeEffect> InvokeEffect { get; set; }

    public Dictionary<string, Datapool.Staticdata.Helpcontents> Helpcontents { get; set; }

    public Dictionary<string, Datapool.Staticdata.Helpglossary> Helpglossary { get; set; }

    public Dictionary<string, Datapool.Staticdata.Helpsection> Helpsection { get; set; }

    public Dictionary<string, Datapool.Staticdata.Gear_main> Gear_main { get; set; }

    public Dictionary<string, Datapool.Staticdata.Helpglossary_en> Helpglossary_en { get; set; }

    public Dictionary<string, Datapool.Staticdata.Achievement> Achievement { get; set; }

    public Dictionary<string, Datapool.Staticdata.Tipsmodel> Tipsmodel { get; set; }

    public Dictionary<string, Datapool.Staticdata.Tutorialmenu> Tutorialmenu { get; set; }

    public Dictionary<string, Datapool.Staticdata.Playerskill> Playerskill { get; set; }

    public Dictionary<string, Datapool.Staticdata.Treasurestageroute> Treasurestageroute { get; set; }

    public Dictionary<string, Datapool.Staticdata.Screen_text> Screen_text { get; set; }

    public Dictionary<string, Datapool.Staticdata.Yotyou_list> Yotyou_list { get; set; }

    public Dictionary<string, Datapool.Staticdata.Tipslist> Tipslist { get; set; }

    public Dictionary<string, Datapool.Staticdata.Prefab_series> Prefab_series { get; set; }

    public Dictionary<string, Datapool.Staticdata.Adv_voice> Adv_voice { get; set; }

    public Dictionary<string, Datapool.Staticdata.Adv_chara> Adv_chara { get; set; }

    public Dictionary<string, Datapool.Staticdata.Photonsvlist> Photonsvlist { get; set; }

    /// <summary>
    /// An array rather than a dictionary. A non-null source array replaces it completely, whatever
    /// its length.
    /// </summary>
    public GachaRarity[] gacha_title_info { get; set; }

    public Dictionary<string, Datapool.Staticdata.S_localizelist> S_localizelist { get; set; }

    /// <summary>
    /// adventuretalk_js and stageroute_js map strings to raw strings rather than to typed records.
    /// </summary>
    public Dictionary<string, string> adventuretalk_js { get; set; }

    public Dictionary<string, string> stageroute_js { get; set; }

    public Dictionary<string, Datapool.Staticdata.Trophy> Trophy { get; set; }

    public Dictionary<string, Datapool.Staticdata.Gear_rank_table> Gear_rank_table { get; set; }

    public Dictionary<string, Datapool.Staticdata.Homecharacter> Homecharacter { get; set; }

    public Dictionary<string, Datapool.Staticdata.Trophyroom> Trophyroom { get; set; }

    public Dictionary<string, Datapool.Staticdata.Homebadgemanager> Homebadgemanager { get; set; }

    /// <summary>
    /// A list instead of a dictionary, separate from gacha_title_info above. The merge handles each
    /// independently.
    /// </summary>
    public List<Datapool.Staticdata.Gacha_title_info_v2> gacha_title_info_v2 { get; set; }

    public Dictionary<string, Datapool.Staticdata.Eventranking> Eventranking { get; set; }

    public Dictionary<string, Datapool.Staticdata.Trophyranking> Trophyranking { get; set; }

    /// <summary>
    /// The six reward catalogs and Ranking_reward_group are separate properties. A source carrying
    /// only some of them replaces just those.
    /// </summary>
    public Dictionary<string, Datapool.Staticdata.Ranking_reward_catalog_01> Ranking_reward_catalog_01 { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ranking_reward_group> Ranking_reward_group { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ranking_reward_catalog_02> Ranking_reward_catalog_02 { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ranking_reward_catalog_03> Ranking_reward_catalog_03 { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ranking_reward_catalog_04> Ranking_reward_catalog_04 { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ranking_reward_catalog_05> Ranking_reward_catalog_05 { get; set; }

    public Dictionary<string, Datapool.Staticdata.Ranking_reward_catalog_06> Ranking_reward_catalog_06 { get; set; }

    /// <summary>
    /// Copies fields from src into this instance, field by field. Reference fields are assigned
    /// only when src holds a non-null value, so partial data never erases what was held before. For
    /// example, if ROOT has guardian list A and src has guardian null and guardian_change [x], then
    /// ROOT ends with guardian A and guardian_change [x]. For lists, arrays and dictionaries, the
    /// same object as src's is assigned, so later changes made through src are visible here too. A
    /// null src gets past the self check and then throws on src.appver.
    /// </summary>
    public void safeupdateDP(DATAPOOL src) {
        // Merging an instance into itself would only reassign every field to its own value, so it
        // returns at once.
        if (src == this) {
            return;
        }
	    // Only null is skipped, so a non-null empty string from src still replaces the stored
	    // appver.
	    if(src.appver != null) {
	        appver = src.appver;
	    }
	    if(src.dataver != null) {
	        dataver = src.dataver;
	    }
        if (src.sid != null)
        {
            sid = src.sid;
        }
        if (src.uid != null)
        {
            uid = src.uid;
        }
        if (src.name != null)
        {
            name = src.name;
        }
        // Same null check as the other references. Without it, a response lacking a result code
        // would wipe the one kept from earlier.
        if (src.result_code != null)
        {
            result_code = src.result_code;
	    }
	    if(src.maintenance != null) {
	        maintenance = src.maintenance;
	    }
	    if(src.userdata != null) {
	        userdata = src.userdata;
	    }
        // This null check is what the comment on the guardian declaration relies on: a response
        // with no diff data leaves the held list unchanged.
        if (src.guardian != null) {
		    guardian = src.guardian;
	    }
	    // Replaced, not appended. Consecutive merges of change arrays keep only the most recent
	    // non-null one.
	    if(src.guardian_change != null) {
	        guardian_change = src.guardian_change;
	    }
	    if(src.guardian_delete != null) {
	        guardian_delete = src.guardian_delete;
	    }
        if (src.item_gear != null) {
		    item_gear = src.item_gear;
	    }
	    if(src.item_gear_change != null) {
	        item_gear_change = src.item_gear_change;
	    }
        if (src.item_guardian != null) {
		    item_guardian = src.item_guardian;
	    }
	    if(src.item_guardian_change != null) {
	        item_guardian_change = src.item_guardian_change;
	    }
        if (src.item_stone != null) {
		    item_stone = src.item_stone;
	    }
	    if(src.item_stone_change != null) {
	        item_stone_change = src.item_stone_change;
	    }
        if (src.item_ticket != null) {
            item_ticket = src.item_ticket;
	    }
	    if(src.item_ticket_change != null) {
	        item_ticket_change = src.item_ticket_change;
	    }
        if (src.item_func != null) {
            item_func = src.item_func;
	    }
	    if(src.item_func_change != null) {
	        item_func_change = src.item_func_change;
	    }
	    if(src.dictionary != null) {
	        dictionary = src.dictionary;
	    }
        if (src.map != null) {
            map = src.map;
	    }
	    if(src.map_change != null) {
	        map_change = src.map_change;
	    }
	    // quest_clear and the quest_receive fields are merged here, but questClearInfo and
	    // questReceives are not, so those stay as they were.
	    if(src.quest_clear != null) {
	        quest_clear = src.quest_clear;
	    }
	    if(src.quest_receive != null) {
	        quest_receive = src.quest_receive;
	    }
	    if(src.quest_receive_change != null) {
	        quest_receive_change = src.quest_receive_change;
	    }
	    if(src.quest_receive_delete != null) {
	        quest_receive_delete = src.quest_receive_delete;
	    }
	    if(src.helper != null) {
	        helper = src.helper;
	    }
	    if(src.playerskill != null) {
	        playerskill = src.playerskill;
	    }
	    if(src.userdata_changes != null) {
	        userdata_changes = src.userdata_changes;
	    }
	    if(src.notice_badge != null) {
	        notice_badge = src.notice_badge;
	    }
	    if(src.my_roominfo != null) {
	        my_roominfo = src.my_roominfo;
	    }
	    if(src.roomsearch_result != null) {
	        roomsearch_result = src.roomsearch_result;
	    }
	    if(src.goodbye != null) {
	        goodbye = src.goodbye;
	    }
	    if(src.maybe_quest_drops != null) {
	        maybe_quest_drops = src.maybe_quest_drops;
	    }
        // gear, gear_change and gear_delete are checked on their own. A source with only
        // gear_delete leaves gear and gear_change untouched.
        if (src.gear != null) {
            gear = src.gear;
	    }
	    if(src.gear_change != null) {
	        gear_change = src.gear_change;
	    }
	    if(src.gear_delete != null) {
	        gear_delete = src.gear_delete;
	    }
	    if(src.presentbox_enum != null) {
	        presentbox_enum = src.presentbox_enum;
	    }
	    if(src.presentbox_open != null) {
	        presentbox_open = src.presentbox_open;
	    }
	    // Only ranking_trophy and ranking_event are merged. cacheTrophyRanking and
	    // cacheEventRanking are left as they are.
	    if(src.ranking_trophy != null) {
	        ranking_trophy = src.ranking_trophy;
	    }
	    if(src.ranking_event != null) {
	        ranking_event = src.ranking_event;
	    }
	    if(src.ranking_event_point != null) {
	        ranking_event_point = src.ranking_event_point;
	    }
        if (src.trophy != null) {
            trophy = src.trophy;
	    }
	    if(src.new_trophy != null) {
	        new_trophy = src.new_trophy;
	    }
	    if(src.reward != null) {
	        reward = src.reward;
	    }
	    if(src.stage_result != null) {
	        stage_result = src.stage_result;
	    }
	    // Each friend-related array is replaced only by a non-null source. A source with an empty
	    // friend array does clear the stored list.
	    if(src.friend != null) {
	        friend = src.friend;
	    }
	    if(src.friend_order != null) {
	        friend_order = src.friend_order;
	    }
        if (src.friend_receive != null) {
            friend_receive = src.friend_receive;
        }
	    if(src.searchfid != null) {
	        searchfid = src.searchfid;
	    }
	    if(src.friend_change != null) {
	        friend_change = src.friend_change;
	    }
	    if(src.friend_order_change != null) {
	        friend_order_change = src.friend_order_change;
	    }
	    if(src.friend_delete != null) {
	        friend_delete = src.friend_delete;
	    }
	    if(src.friend_order_delete != null) {
	        friend_order_delete = src.friend_order_delete;
	    }
        if (src.gacha_next_rares != null) {
            gacha_next_rares = src.gacha_next_rares;
	    }
	    if (src.gacha_backlog != null) {
		    gacha_backlog = src.gacha_backlog;
        }
        if (src.gacha_lottery != null)
        {
            gacha_lottery = src.gacha_lottery;
        }
        // No null check, because an int cannot be null. src's value, 0 by default, always replaces
        // the current one.
        allow_today_gacha = src.allow_today_gacha;
        if (src.book_reward_complete != null) {
		    book_reward_complete = src.book_reward_complete;
        }
        if (src.exchange != null) {
		    exchange = src.exchange;
        }
        if (src.helper_lend_history != null) {
		    helper_lend_history = src.helper_lend_history;
        }
	    if(src.information_get != null) {
	        information_get = src.information_get;
	    }
	    if(src.information_detail_get != null) {
	        information_detail_get = src.information_detail_get;
	    }
        // battlefinish is merged, but battlelog, battleresult and the other battle properties
        // declared near the top are not.
        if (src.battlefinish != null) {
            battlefinish = src.battlefinish;
        }
        if (src.quest_otukai_progress != null) {
            quest_otukai_progress = src.quest_otukai_progress;
        }
	    if(src.battleinit != null) {
	        battleinit = src.battleinit;
	    }
	    if(src.people_get != null) {
	        people_get = src.people_get;
	    }
	    if(src.uselimit != null) {
	        uselimit = src.uselimit;
	    }
	    if(src.nativetoken != null) {
	        nativetoken = src.nativetoken;
	    }
	    if(src.loginbonus_get != null) {
	        loginbonus_get = src.loginbonus_get;
	    }
        if (src.battle_resume != null) {
            battle_resume = src.battle_resume;
        }
        if (src.helper_friendpoint_get != null) {
            helper_friendpoint_get = src.helper_friendpoint_get;
        }
        // Copied without a check, like allow_today_gacha.
        notice_friend_request = src.notice_friend_request;
        // Also copied without a check, so it always ends equal to src.bridgeTransId.
        bridgeTransId = src.bridgeTransId;
        if (src.locale_price != null) {
            locale_price = src.locale_price;
        }
        if (src.purchase_commit != null) {
            purchase_commit = src.purchase_commit;
        }
        // The merge writes through the Obsolete-marked setters. Playername and the other read-only
        // aliases need no step of their own, because they read these properties.
        if (src.PlayerNames != null) {
            PlayerNames = src.PlayerNames;
        }
        if (src.CameraWork != null) {
            CameraWork = src.CameraWork;
        }
        if (src.EnemyGroup != null) {
            EnemyGroup = src.EnemyGroup;
        }
        if (src.Effect != null) {
            Effect = src.Effect;
        }
        if (src.EnemyPattern != null) {
            EnemyPattern = src.EnemyPattern;
        }
        if (src.HitEffect != null) {
            HitEffect = src.HitEffect;
        }
        if (src.Hiteffectparameter != null) {
            Hiteffectparameter = src.Hiteffectparameter;
        }
        if (src.BgColorCurrection != null) {
            BgColorCurrection = src.BgColorCurrection;
        }
        if (src.Abilities != null) {
            Abilities = src.Abilities;
        }
        if (src.PlayerGuardians != null) {
            PlayerGuardians = src.PlayerGuardians;
        }
        if (src.EnemyGuardians != null) {
            EnemyGuardians = src.EnemyGuardians;
        }
        if (src.AreaInfo != null) {
            AreaInfo = src.AreaInfo;
        }
        if (src.AreaWave != null) {
            AreaWave = src.AreaWave;
        }
        if (src.GuardianAction != null) {
            GuardianAction = src.GuardianAction;
        }
        // Last of the aliased tables. From Stagelist on, each property is copied under its own
        // name.
        if (src.Items != null) {
            Items = src.Items;
        }
        // The master tables from here down follow one rule: a table is replaced only when src
        // carries it, and then as a whole object rather than by key.
        if (src.Stagelist != null) {
            Stagelist = src.Stagelist;
        }
        if (src.Maplist != null) {
            Maplist = src.Maplist;
        }
        if (src.Arealist != null) {
            Arealist = src.Arealist;
        }
        if (src.Treasurelist != null) {
            Treasurelist = src.Treasurelist;
        }
        if (src.Rpcmessage != null) {
            Rpcmessage = src.Rpcmessage;
        }
        if (src.Abilitytarget != null) {
            Abilitytarget = src.Abilitytarget;
        }
        if (src.Passiveexplain != null) {
            Passiveexplain = src.Passiveexplain;
        }
        if (src.Screensetting != null) {
            Screensetting = src.Screensetting;
        }
        if (src.Spritesheet != null) {
            Spritesheet = src.Spritesheet;
        }
        if (src.Playerrank != null) {
            Playerrank = src.Playerrank;
        }
        if (src.Playerguardian_orb != null) {
            Playerguardian_orb = src.Playerguardian_orb;
        }
        if (src.Magicstone != null) {
            Magicstone = src.Magicstone;
        }
        if (src.Player_guardian_growth != null) {
            Player_guardian_growth = src.Player_guardian_growth;
        }
        if (src.Race != null) {
            Race = src.Race;
        }
        if (src.Personalitybonus != null) {
            Personalitybonus = src.Personalitybonus;
        }
        if (src.Battlefieldsetting != null) {
            Battlefieldsetting = src.Battlefieldsetting;
        }
        if (src.Guardianhome != null) {
            Guardianhome = src.Guardianhome;
        }
        if (src.Roomrule != null) {
            Roomrule = src.Roomrule;
        }
        if (src.Otukailist != null) {
            Otukailist = src.Otukailist;
        }
        if (src.Questlist != null) {
            Questlist = src.Questlist;
        }
        if (src.Timemanagement != null) {
            Timemanagement = src.Timemanagement;
        }
        if (src.Ticket != null) {
            Ticket = src.Ticket;
        }
        if (src.Questitem != null) {
            Questitem = src.Questitem;
        }
        if (src.Normalitem != null) {
            Normalitem = src.Normalitem;
        }
        if (src.Gacha_group != null) {
            Gacha_group = src.Gacha_group;
        }
        if (src.Homebanner != null) {
            Homebanner = src.Homebanner;
        }
        if (src.Gacha_title != null) {
            Gacha_title = src.Gacha_title;
        }
        if (src.Expbonus != null) {
            Expbonus = src.Expbonus;
        }
        if (src.Dialogcommon != null) {
            Dialogcommon = src.Dialogcommon;
        }
        if (src.Functionitem != null) {
            Functionitem = src.Functionitem;
        }
        if (src.Gacha_rarity_rate != null) {
            Gacha_rarity_rate = src.Gacha_rarity_rate;
        }
        if (src.Magicstoneexchange != null) {
            Magicstoneexchange = src.Magicstoneexchange;
        }
        if (src.Result_code != null) {
            Result_code = src.Result_code;
        }
        if (src.Sd_define != null) {
            Sd_define = src.Sd_define;
        }
        if (src.Cloudsetting != null) {
            Cloudsetting = src.Cloudsetting;
        }
        if (src.Helper_friendpoint != null) {
            Helper_friendpoint = src.Helper_friendpoint;
        }
        if (src.Shop_sell != null) {
            Shop_sell = src.Shop_sell;
        }
        if (src.Shopbanner != null) {
            Shopbanner = src.Shopbanner;
        }
        if (src.Loginbonus_group != null) {
            Loginbonus_group = src.Loginbonus_group;
        }
        if (src.Starter_item != null) {
            Starter_item = src.Starter_item;
        }
        if (src.Bgm != null) {
            Bgm = src.Bgm;
        }
        if (src.Se != null) {
            Se = src.Se;
        }
        if (src.Voice != null) {
            Voice = src.Voice;
        }
        // Replaces the whole two-level dictionary. Inner tables not present in src's copy are no
        // longer reachable from this instance.
        if (src.Loginbonus_catalog_dict != null) {
            Loginbonus_catalog_dict = src.Loginbonus_catalog_dict;
        }
        if (src.Gear_proc != null) {
            Gear_proc = src.Gear_proc;
        }
        if (src.Firstmeeting_bonus != null) {
            Firstmeeting_bonus = src.Firstmeeting_bonus;
        }
        // The value type differs from the other tables, but the merge rule is the same.
        if (src.InvokeEffect != null) {
            InvokeEffect = src.InvokeEffect;
        }
        if (src.Helpcontents != null) {
            Helpcontents = src.Helpcontents;
        }
        if (src.Helpglossary != null) {
            Helpglossary = src.Helpglossary;
        }
        if (src.Helpsection != null) {
            Helpsection = src.Helpsection;
        }
        if (src.Gear_main != null) {
            Gear_main = src.Gear_main;
        }
        if (src.Helpglossary_en != null) {
            Helpglossary_en = src.Helpglossary_en;
        }
        if (src.Achievement != null) {
            Achievement = src.Achievement;
        }
        if (src.Tipsmodel != null) {
            Tipsmodel = src.Tipsmodel;
        }
        if (src.Tutorialmenu != null) {
            Tutorialmenu = src.Tutorialmenu;
        }
        if (src.Playerskill != null) {
            Playerskill = src.Playerskill;
        }
        if (src.Treasurestageroute != null) {
            Treasurestageroute = src.Treasurestageroute;
        }
        if (src.Screen_text != null) {
            Screen_text = src.Screen_text;
        }
        if (src.Yotyou_list != null) {
            Yotyou_list = src.Yotyou_list;
        }
        if (src.Tipslist != null) {
            Tipslist = src.Tipslist;
        }
        if (src.Prefab_series != null) {
            Prefab_series = src.Prefab_series;
        }
        if (src.Adv_voice != null) {
            Adv_voice = src.Adv_voice;
        }
        if (src.Adv_chara != null) {
            Adv_chara = src.Adv_chara;
        }
        if (src.Photonsvlist != null) {
            Photonsvlist = src.Photonsvlist;
        }
        // Array replacement: src's array becomes this one, even when it is empty.
        if (src.gacha_title_info != null) {
            gacha_title_info = src.gacha_title_info;
        }
        if (src.S_localizelist != null) {
            S_localizelist = src.S_localizelist;
        }
        if (src.adventuretalk_js != null) {
            adventuretalk_js = src.adventuretalk_js;
        }
        if (src.stageroute_js != null) {
            stageroute_js = src.stageroute_js;
        }
        if (src.Trophy != null) {
            Trophy = src.Trophy;
        }
        if (src.Gear_rank_table != null) {
            Gear_rank_table = src.Gear_rank_table;
        }
        if (src.Homecharacter != null) {
            Homecharacter = src.Homecharacter;
        }
        if (src.Trophyroom != null) {
            Trophyroom = src.Trophyroom;
        }
        if (src.Homebadgemanager != null) {
            Homebadgemanager = src.Homebadgemanager;
        }
        // Handled apart from gacha_title_info, so a source carrying only one of them leaves the
        // other as it was.
        if (src.gacha_title_info_v2 != null) {
            gacha_title_info_v2 = src.gacha_title_info_v2;
        }
        if (src.Eventranking != null) {
            Eventranking = src.Eventranking;
        }
        if (src.Trophyranking != null) {
            Trophyranking = src.Trophyranking;
        }
        // The six catalogs and the reward group are copied one by one, in the order they are
        // declared.
        if (src.Ranking_reward_catalog_01 != null) {
            Ranking_reward_catalog_01 = src.Ranking_reward_catalog_01;
        }
        if (src.Ranking_reward_group != null) {
            Ranking_reward_group = src.Ranking_reward_group;
        }
        if (src.Ranking_reward_catalog_02 != null) {
            Ranking_reward_catalog_02 = src.Ranking_reward_catalog_02;
        }
        if (src.Ranking_reward_catalog_03 != null) {
            Ranking_reward_catalog_03 = src.Ranking_reward_catalog_03;
        }
        if (src.Ranking_reward_catalog_04 != null) {
            Ranking_reward_catalog_04 = src.Ranking_reward_catalog_04;
        }
        if (src.Ranking_reward_catalog_05 != null) {
            Ranking_reward_catalog_05 = src.Ranking_reward_catalog_05;
        }
        // Last field copied. The properties never named in this method keep their current values
        // after the merge.
        if (src.Ranking_reward_catalog_06 != null) {
            Ranking_reward_catalog_06 = src.Ranking_reward_catalog_06;
        }
    }
}
