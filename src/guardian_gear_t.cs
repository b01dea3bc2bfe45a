/// <summary>
/// Members U, G, R, M and S: a string, two ints, then gear_mainslot_t and gear_subslot_t arrays.
/// </summary>
public class guardian_gear_t {
  public guardian_gear_t() { }
  public string U { get; set; }
  public int G { get; set; }
  public int R { get; set; }
  public gear_mainslot_t[] M { get; set; }
  public gear_subslot_t[] S { get; set; }
}
