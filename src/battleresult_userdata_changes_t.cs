/// <summary>
/// Two ints, rank and exp, each reading 0 when never set.
/// </summary>
public class battleresult_userdata_changes_t {
  public battleresult_userdata_changes_t() { }
  public int rank { get; set; }
  public int exp { get; set; }
}
