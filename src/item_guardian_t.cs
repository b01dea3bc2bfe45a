/// <summary>
/// One held guardian orb stack: the orb id and how many are held.
/// </summary>
public class item_guardian_t {
  public item_guardian_t() { }
  public int id { get; set; }
  public int num { get; set; }
}
