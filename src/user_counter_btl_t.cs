/// <summary>
/// Five ints, bt, ct, nc, eb and ec, each starting at 0.
/// </summary>
public class user_counter_btl_t {
  public user_counter_btl_t() { }
  public int bt { get; set; }
  public int ct { get; set; }
  public int nc { get; set; }
  public int eb { get; set; }
  public int ec { get; set; }
}
