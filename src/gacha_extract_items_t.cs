/*
 * Item record of item_type, item_id, num, unique_id and newer, plus opt, a map from string keys to
 * long values that stays null until assigned.
 */
using System.Collections.Generic;

public class gacha_extract_items_t {
  public gacha_extract_items_t() { }
  public int item_type { get; set; }
  public int item_id { get; set; }
  public int num { get; set; }
  public Dictionary<string,long> opt { get; set; }
  public string unique_id { get; set; }
  public int newer { get; set; }
}
