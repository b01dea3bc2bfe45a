/// <summary>
/// Three ints, lc, lt and fp, reached through user_counter_t's tot member.
/// </summary>
public class user_counter_tot_t {
  public user_counter_tot_t() { }
  public int lc { get; set; }
  public int lt { get; set; }
  public int fp { get; set; }
}
