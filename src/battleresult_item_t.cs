/// <summary>
/// Item entry of item_id, item_t and item_num, with a gear_t reference in as_gear that stays null
/// unless set.
/// </summary>
public class battleresult_item_t {
  public battleresult_item_t() { }
  public int item_id { get; set; }
  public int item_t { get; set; }
  public int item_num { get; set; }
  public gear_t as_gear { get; set; }
}
