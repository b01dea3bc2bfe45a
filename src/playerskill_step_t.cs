/// <summary>
/// Pairs sid with step, both plain ints reading 0 until set.
/// </summary>
public class playerskill_step_t {
  public playerskill_step_t() { }
  public int sid { get; set; }
  public int step { get; set; }
}
