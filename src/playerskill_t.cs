/// <summary>
/// Holds one array of playerskill_step_t entries, null until assigned.
/// </summary>
public class playerskill_t {
  public playerskill_t() { }
  public playerskill_step_t[] step { get; set; }
}
