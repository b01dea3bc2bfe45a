/// <summary>
/// Three int members, ls, qc and tr, reached through user_counter_t's map member.
/// </summary>
public class user_counter_map_t {
  public user_counter_map_t() { }
  public int ls { get; set; }
  public int qc { get; set; }
  public int tr { get; set; }
}
