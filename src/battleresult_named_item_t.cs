/// <summary>
/// Extends battleresult_item_t with a nameplate string, so it fits wherever the base type is
/// expected.
/// </summary>
public class battleresult_named_item_t : battleresult_item_t {
  public battleresult_named_item_t() { }
  public string nameplate { get; set; }
}
