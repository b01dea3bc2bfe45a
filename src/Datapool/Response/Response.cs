/*
 * Plain data shapes for battle, stage, party, player and helper records, each a class with a
 * public parameterless constructor and read-write auto-properties and no behaviour of its own.
 * They nest: Stage_init holds Wave entries listing Enemy_guardian records, a Stage_party of
 * Player_guardian records and a Battle_turn under pre_attack. Battle_turn carries both guardian
 * lists, Battle_result holds Drop_item and Clear_item arrays, Player and Helper each hold
 * Player_guardian arrays, and Helperlist wraps Helper. Nothing here checks or links values, so
 * every int reads 0 and every string, array and nested object reads null until set.
 */
namespace Datapool.Response {
/// <summary>
/// Every field but name is an int, so codes such as type, kind and atk_type carry no range check
/// and read as 0 when never set.
/// </summary>
public class Ability {
  public Ability () {
  }
  public int id { get; set; }
  public string name { get; set; }
  public int type { get; set; }
  public int kind { get; set; }
  public int atk_type { get; set; }
  public int buff { get; set; }
  public int abnorm { get; set; }
  public int strength { get; set; }
  public int hp_comp { get; set; }
  public int mp_comp { get; set; }
  public int atk_comp { get; set; }
  public int def_comp { get; set; }
  public int mak_comp { get; set; }
  public int mdf_comp { get; set; }
  public int elem_resist { get; set; }
  public int abnorm_resist { get; set; }
  public int heal { get; set; }
  public int heal_comp { get; set; }
  public int guard_comp { get; set; }
  public int hate_comp { get; set; }
  public int special_comp { get; set; }
  public int shield_comp { get; set; }
  public int unique { get; set; }
}

public class Battle_turn {
  public Battle_turn () {
  }
  public int wave_id { get; set; }
  public int chain_id { get; set; }
  public int turn { get; set; }
  /// <summary>
  /// Player references are strings here, while guardians carry int IDs; the array is null, not
  /// empty, until assigned.
  /// </summary>
  public string[] action_player { get; set; }
  /// <summary>
  /// Full guardian snapshots using the same Player_guardian and Enemy_guardian shapes that
  /// Stage_party and Wave hold.
  /// </summary>
  public Player_guardian[] player_guardians { get; set; }
  public Enemy_guardian[] enemy_guardians { get; set; }
  public string action_log { get; set; }
  public string[] next_player { get; set; }
  /// <summary>
  /// A string rather than a bool, so any test of it is a string comparison, and null is a third
  /// state.
  /// </summary>
  public string wave_end { get; set; }
}

public class Battle_result {
  public Battle_result () {
  }
  public string name { get; set; }
  public int ply_exp { get; set; }
  public int gd_exp { get; set; }
  public int gold { get; set; }
  public Drop_item[] drop_items { get; set; }
  public Clear_item[] clear_items { get; set; }
}

public class Drop_item {
  public Drop_item () {
  }
  public int id { get; set; }
  /// <summary>
  /// Three separate bools; this class does not stop more than one from being true at once.
  /// </summary>
  public bool is_get { get; set; }
  public bool is_treasure { get; set; }
  public bool is_luck { get; set; }
}

public class Clear_item {
  public Clear_item () {
  }
  public int id { get; set; }
}

public class Enemy_guardian {
  public Enemy_guardian () {
  }
  /// <summary>
  /// Capital ID here, while Ability, Drop_item and Clear_item use lowercase id; the two spellings
  /// are distinct member names.
  /// </summary>
  public int ID { get; set; }
  public string name { get; set; }
  public int type { get; set; }
  public int kind { get; set; }
  public int hp { get; set; }
  public int atk { get; set; }
  public int def { get; set; }
  public int mak { get; set; }
  public int mdf { get; set; }
  public int ability { get; set; }
  public int ability_turn { get; set; }
  /// <summary>
  /// An array of ability ids, while ability above holds a single int.
  /// </summary>
  public int[] passive_ability { get; set; }
  public int elem_resist { get; set; }
  public int abnorm_resist { get; set; }
  public int death_resist { get; set; }
  public int shield_guage { get; set; }
}

public class Item {
  public Item () {
  }
  public int ID { get; set; }
  public string name { get; set; }
  public string prefab_name { get; set; }
  public string flavor_text { get; set; }
}

public class Player {
  public Player () {
  }
  public int ID { get; set; }
  public string name { get; set; }
  public int gold { get; set; }
  public Player_guardian[] guardians { get; set; }
}

public class Player_guardian {
  public Player_guardian () {
  }
  public int ID { get; set; }
  public string name { get; set; }
  public string thumbnail { get; set; }
  public int rarity { get; set; }
  public int attribute { get; set; }
  public int max_lv { get; set; }
  public int special_guage { get; set; }
  public int max_hp { get; set; }
  public int max_mp { get; set; }
  public int atk { get; set; }
  public int def { get; set; }
  public int mak { get; set; }
  public int mdf { get; set; }
  public int luck { get; set; }
  /// <summary>
  /// ability and ability_lv are separate arrays with no tie between their lengths, so code pairing
  /// element i of each must check both lengths.
  /// </summary>
  public int[] ability { get; set; }
  public int[] ability_lv { get; set; }
  public int attrib_resist { get; set; }
  public int abnorm_resist { get; set; }
  public string flavor_text { get; set; }
  public int current_lv { get; set; }
  public int personality { get; set; }
  public int[] special_skill { get; set; }
  public int grow_type { get; set; }
}

public class Stage_init {
  public Stage_init () {
  }
  public int ID { get; set; }
  public string name { get; set; }
  public int current_turn { get; set; }
  public Wave[] wave { get; set; }
  public Stage_party party { get; set; }
  public Battle_turn pre_attack { get; set; }
}

public class Stage_party {
  public Stage_party () {
  }
  public int ID { get; set; }
  public Player_guardian[] guardians { get; set; }
  /// <summary>
  /// Its length is not tied to the guardians array by this class, so an index valid for guardians
  /// may be out of range here.
  /// </summary>
  public int[] guardian_position { get; set; }
  public string action_player_id { get; set; }
  public string action_player_name { get; set; }
  public string next_player_uid { get; set; }
  public string next_player_name { get; set; }
}

public class Wave {
  public Wave () {
  }
  public int ID { get; set; }
  public Enemy_guardian[] enemies { get; set; }
  public string mapdata { get; set; }
  public int bgm { get; set; }
}

public class Helperlist {
  public Helperlist () {
  }
  public Helper[] helpers { get; set; }
}

public class Helper {
  public Helper () {
  }
  public int id { get; set; }
  public string name { get; set; }
  public Player_guardian[] guardians { get; set; }
  public int nanika { get; set; }
}
}
