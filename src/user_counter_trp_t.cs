/// <summary>
/// Two ints, stg and scn, reached through user_counter_t's trp member.
/// </summary>
public class user_counter_trp_t {
  public user_counter_trp_t() { }
  public int stg { get; set; }
  public int scn { get; set; }
}
