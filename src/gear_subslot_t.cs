/// <summary>
/// Sub proc of a gear: P is the Gear_proc id, V the value and R the rate.
/// </summary>
public class gear_subslot_t {
  public gear_subslot_t() { }
  public int P { get; set; }
  public int V { get; set; }
  public int R { get; set; }
}
