/// <summary>
/// id and num pair of ints, both reading 0 until set.
/// </summary>
public class item_ticket_t {
  public item_ticket_t() { }
  public int id { get; set; }
  public int num { get; set; }
}
