/// <summary>
/// Wraps one array, item_stone_add, of item_stone_t id and num pairs.
/// </summary>
public class exchange_t {
  public exchange_t() { }
  public item_stone_t[] item_stone_add { get; set; }
}
