/// <summary>
/// Two ints, h and g, reached through user_counter_t's mlt member.
/// </summary>
public class user_counter_mlt_t {
  public user_counter_mlt_t() { }
  public int h { get; set; }
  public int g { get; set; }
}
