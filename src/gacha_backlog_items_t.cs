/// <summary>
/// Adds two ints, gt and tm, to every field inherited from gacha_extract_items_t.
/// </summary>
public class gacha_backlog_items_t : gacha_extract_items_t {
  public gacha_backlog_items_t() { }
  public int gt { get; set; }
  public int tm { get; set; }
}
