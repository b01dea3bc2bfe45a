/// <summary>
/// One held gear item stack, keyed by id.
/// </summary>
public class item_gear_t {
  public item_gear_t() { }
  public int id { get; set; }
}
