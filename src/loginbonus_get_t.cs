/// <summary>
/// Array of loginbonus_get_rewards plus three ints: pos, days and bonus_id.
/// </summary>
public class loginbonus_get_t {
  public loginbonus_get_t() { }
  public loginbonus_get_rewards[] rewards { get; set; }
  public int pos { get; set; }
  public int days { get; set; }
  public int bonus_id { get; set; }
}
