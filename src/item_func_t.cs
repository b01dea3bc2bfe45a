/// <summary>
/// id and num pair; same shape as item_stone_t and item_ticket_t, but a separate type.
/// </summary>
public class item_func_t {
  public item_func_t() { }
  public int id { get; set; }
  public int num { get; set; }
}
