/*
 * Static table row shapes: each class is one row type with a public parameterless constructor and
 * auto-properties, most keyed by an int ID. Nested lists use small companion classes whose names
 * join the parent and field name, such as Battlefieldsetting_amb_col for amb_col or Gacha_title_t
 * for t, held as arrays. Many text fields come in pairs with an _eng twin, and three reward shapes
 * share the same item, num, per and type layout. No class validates or cross-links values; an ID
 * stored in one row, such as gacha_group_id in Gacha_title, is just an int that other code must
 * resolve.
 */
namespace Datapool.Staticdata {
/// <summary>
/// Holds no instance data; the constant is reached as StructVersion.svnrev, and no instance is
/// needed for that.
/// </summary>
public class StructVersion {
    /// <summary>
    /// A const string, so its value is copied into each assembly that reads it at compile time; a
    /// change reaches those readers only once they are rebuilt.
    /// </summary>
    public const string svnrev = "11631:76bddfcf2377 ";

  public StructVersion () {
  }
}

public class Achievement {
  public Achievement () {
  }
  public int ID { get; set; }
  /// <summary>
  /// Separate id strings per platform, each with an _eng twin; nothing here picks between them, so
  /// the reading code has to choose the field.
  /// </summary>
  public string android_achievement_id { get; set; }
  public string android_achievement_id_eng { get; set; }
  public string category { get; set; }
  public int category_id { get; set; }
  public int count { get; set; }
  public string ios_achievement_id { get; set; }
  public string ios_achievement_id_eng { get; set; }
}

public class Adv_voice {
  public Adv_voice () {
  }
  public int ID { get; set; }
  public string name { get; set; }
}

/// <summary>
/// Same four int fields as Areainfo_hst_reward and Expbonus_reward, yet three distinct classes, so
/// an instance of one cannot stand in for another without copying each field.
/// </summary>
public class Areainfo_first_sp_reward {
  public Areainfo_first_sp_reward () {
  }
  public int item { get; set; }
  public int num { get; set; }
  public int per { get; set; }
  public int type { get; set; }
}

public class Areainfo_hst_reward {
  public Areainfo_hst_reward () {
  }
  public int item { get; set; }
  public int num { get; set; }
  public int per { get; set; }
  public int type { get; set; }
}

public class Arealist {
  public Arealist () {
  }
  public int ID { get; set; }
  public string area_icon { get; set; }
  public string background { get; set; }
  public string banner { get; set; }
  public string bg_night { get; set; }
  public int drop_rate { get; set; }
  public int drop_tm_id { get; set; }
  public string ev_html { get; set; }
  public int is_event { get; set; }
  public int is_multi { get; set; }
  public int map_id { get; set; }
  public int mosaic_angle { get; set; }
  public string mosaic_type { get; set; }
  public string name { get; set; }
  public string name_eng { get; set; }
  /// <summary>
  /// open_id2, open_id, open_or_id and open_type are independent arrays; this class does not keep
  /// their lengths equal, so code reading them by a shared index needs to check each length.
  /// </summary>
  public int[] open_id2 { get; set; }
  public int[] open_id { get; set; }
  public int[] open_or_id { get; set; }
  public int[] open_type { get; set; }
  public int pos_x { get; set; }
  public int pos_y { get; set; }
  public int priority { get; set; }
  public int sta_rate { get; set; }
  public int sta_tm_id { get; set; }
  public int[] stage_id { get; set; }
  public int tm_id { get; set; }
}

public class Areawave_wv {
  public Areawave_wv () {
  }
  public int b { get; set; }
  public int per { get; set; }
  public int sp { get; set; }
  public int t { get; set; }
}

public class Battlefieldsetting {
  public Battlefieldsetting () {
  }
  public int ID { get; set; }
  /// <summary>
  /// An array of colour entries rather than one colour; code wanting a single colour must pick an
  /// element and handle both null and an empty array.
  /// </summary>
  public Battlefieldsetting_amb_col[] amb_col { get; set; }
  public float amb_intensity { get; set; }
  public string description { get; set; }
  public Battlefieldsetting_fog_col[] fog_col { get; set; }
  public float fog_density { get; set; }
  public float fog_end { get; set; }
  public int fog_mode { get; set; }
  public float fog_start { get; set; }
  public string prefab { get; set; }
  public float reflec_intensity { get; set; }
  public string resdir { get; set; }
  public string skymat { get; set; }
  public int title_bg_flg { get; set; }
  public int yotyou_id { get; set; }
}

public class Battlefieldsetting_amb_col {
  public Battlefieldsetting_amb_col () {
  }
  /// <summary>
  /// Components are declared b, g, r; each is a float and this class puts no bound such as 0 to 1
  /// or 0 to 255 on them.
  /// </summary>
  public float b { get; set; }
  public float g { get; set; }
  public float r { get; set; }
}

/// <summary>
/// Same layout as Battlefieldsetting_amb_col but a separate type, so the two arrays are not
/// interchangeable.
/// </summary>
public class Battlefieldsetting_fog_col {
  public Battlefieldsetting_fog_col () {
  }
  public float b { get; set; }
  public float g { get; set; }
  public float r { get; set; }
}

public class Bgm {
  public Bgm () {
  }
  public int ID { get; set; }
  public string name { get; set; }
  public int type { get; set; }
}

public class Camerawork {
  public Camerawork () {
  }
  public int ID { get; set; }
  public string description { get; set; }
  public string prefab_name { get; set; }
}

public class Cloudsetting {
  public Cloudsetting () {
  }
  public int ID { get; set; }
  public int max_num { get; set; }
  public int move_direction { get; set; }
  public int move_spd { get; set; }
  public int spawn_direction { get; set; }
  public int spawn_turm { get; set; }
  public int start_spawn_num { get; set; }
}

public class Dialogcommon {
  public Dialogcommon () {
  }
  public int ID { get; set; }
  public string button_center { get; set; }
  public int dialog_size { get; set; }
  public int font_size { get; set; }
  public int is_button_left { get; set; }
  public int is_button_right { get; set; }
  public int is_close_button { get; set; }
  public string message { get; set; }
  public string message_eng { get; set; }
  public string title { get; set; }
}

public class Effect {
  public Effect () {
  }
  public int ID { get; set; }
  public string prefab_name { get; set; }
  public int se_id { get; set; }
}

public class Enemypattern_wave {
  public Enemypattern_wave () {
  }
  /// <summary>
  /// The only long among these rows; a value such as 3000000000 fits here but exceeds int's
  /// 2147483647, so copying grp into an int overflows.
  /// </summary>
  public long grp { get; set; }
  public int per { get; set; }
  public int otk { get; set; }
}

public class Eventranking {
  public Eventranking () {
  }
  public int ID { get; set; }
  public int around_me_num { get; set; }
  public int[] count_stage_id { get; set; }
  public int high_num { get; set; }
  public string image { get; set; }
  public int interval_min { get; set; }
  public int last_time_id { get; set; }
  public int limit_num { get; set; }
  public string link_reward { get; set; }
  public string link_reward_eng { get; set; }
  public string link_rule { get; set; }
  public string link_rule_eng { get; set; }
  public string name { get; set; }
  public string name_eng { get; set; }
  /// <summary>
  /// Each entry pairs a point value with one stage_id, while count_stage_id above is a plain list
  /// of stage ids.
  /// </summary>
  public Eventranking_target[] target { get; set; }
  public int[] tm_id { get; set; }
}

public class Eventranking_target {
  public Eventranking_target () {
  }
  public int point { get; set; }
  public int stage_id { get; set; }
}

public class Expbonus {
  public Expbonus () {
  }
  public int ID { get; set; }
  public int extraexp_limit { get; set; }
  public int levelcap { get; set; }
  /// <summary>
  /// An array of Expbonus_reward rows; reward_try below is a separate int, and nothing here makes
  /// it agree with the array's length.
  /// </summary>
  public Expbonus_reward[] reward { get; set; }
  public int reward_try { get; set; }
}

public class Expbonus_reward {
  public Expbonus_reward () {
  }
  public int item { get; set; }
  public int num { get; set; }
  public int per { get; set; }
  public int type { get; set; }
}

public class Firstmeeting_bonus {
  public Firstmeeting_bonus () {
  }
  public int ID { get; set; }
  public int reward_coin { get; set; }
  public string title { get; set; }
  public string title_eng { get; set; }
}

public class Functionitem {
  public Functionitem () {
  }
  public int ID { get; set; }
  public string explain { get; set; }
  public string explain_eng { get; set; }
  public int func_type { get; set; }
  public int invocation { get; set; }
  public string name { get; set; }
  public string name_eng { get; set; }
  public int target { get; set; }
  public int value { get; set; }
}

public class Gacha_group {
  public Gacha_group () {
  }
  public int ID { get; set; }
  public string complain_sell { get; set; }
  public string complain_sell_eng { get; set; }
  public string detail_html { get; set; }
  public string detail_html_eng { get; set; }
  public int[] featured_guardian { get; set; }
  public string gacha_banner_main { get; set; }
  public string gacha_banner_sub { get; set; }
  public string gacha_group_title { get; set; }
  public string gacha_group_title_eng { get; set; }
  public int gacha_type { get; set; }
  public int priority { get; set; }
  public int tm_disp_type { get; set; }
  public int tm_id { get; set; }
}

public class Gacha_rarity_rate {
  public Gacha_rarity_rate () {
  }
  public int ID { get; set; }
  public int rarity { get; set; }
  public int rarity_series_id { get; set; }
  public int weight { get; set; }
}

public class Gacha_title {
  public Gacha_title () {
  }
  public int ID { get; set; }
  public int bulkdraw { get; set; }
  public int consume_item_id { get; set; }
  public int consume_num { get; set; }
  public int consume_type { get; set; }
  public int gacha_group_id { get; set; }
  public int gacha_title_id { get; set; }
  /// <summary>
  /// Per-title list of Gacha_title_t entries, null until assigned, so iterating it needs a null
  /// check first.
  /// </summary>
  public Gacha_title_t[] t { get; set; }
  public string title { get; set; }
  public string title_eng { get; set; }
}

public class Gacha_title_t {
  public Gacha_title_t () {
  }
  public int byloop { get; set; }
  public int bytry { get; set; }
  public string catalog_tab { get; set; }
  public int itemtype { get; set; }
  public int nums { get; set; }
  public int rarity_series { get; set; }
  public int rate { get; set; }
}

public class Gacha_title_info_v2 {
  public Gacha_title_info_v2 () {
  }
  /// <summary>
  /// The leading underscore is part of the member name as written, so any code binding by name must
  /// use it exactly.
  /// </summary>
  public int _consume_type { get; set; }
  public int id { get; set; }
  public Gacha_title_info_v2_items[] items { get; set; }
  public int[] r_list { get; set; }
  public Gacha_title_info_v2_rares[] rares { get; set; }
  /// <summary>
  /// A single object, unlike items and rares, which are arrays.
  /// </summary>
  public Gacha_title_info_v2_selector selector { get; set; }
  public string title { get; set; }
}
}
