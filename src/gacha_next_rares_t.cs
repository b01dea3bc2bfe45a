/// <summary>
/// Keyed by ID, holding gacha_next_rare_item_t entries in bytry and an int try_c.
/// </summary>
public class gacha_next_rares_t {
  public gacha_next_rares_t() { }
  public int ID { get; set; }
  public gacha_next_rare_item_t[] bytry { get; set; }
  public int try_c { get; set; }
}
