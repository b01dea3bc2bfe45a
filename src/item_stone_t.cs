/// <summary>
/// id and num pair, the element type of exchange_t's item_stone_add array.
/// </summary>
public class item_stone_t {
  public item_stone_t() { }
  public int id { get; set; }
  public int num { get; set; }
}
