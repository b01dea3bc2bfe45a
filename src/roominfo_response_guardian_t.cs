/// <summary>
/// One guardian slot of a room. owner is the member's uid, primary marks the member's first
/// guardian, rawdata the full guardian record and ucrown the member's crown count.
/// </summary>
public class roominfo_response_guardian_t {
  public roominfo_response_guardian_t() { }
  public int data_id { get; set; }
  public string owner { get; set; }
  public string name { get; set; }
  public int luck { get; set; }
  public int level { get; set; }
  public string unique_id { get; set; }
  public int x_persona { get; set; }
  public string member_name { get; set; }
  public bool primary { get; set; }
  public bool can_kick { get; set; }
  public guardian_t rawdata { get; set; }
  public int ucrown { get; set; }
}
