/// <summary>
/// Single int fn, reached through user_counter_t's oth member.
/// </summary>
public class user_counter_oth_t {
  public user_counter_oth_t() { }
  public int fn { get; set; }
}
