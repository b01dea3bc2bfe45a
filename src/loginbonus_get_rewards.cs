/// <summary>
/// One reward line of item_num, item_id and item_type ints, listed by loginbonus_get_t.
/// </summary>
public class loginbonus_get_rewards {
  public loginbonus_get_rewards() { }
  public int item_num { get; set; }
  public int item_id { get; set; }
  public int item_type { get; set; }
}
