/// <summary>
/// One reward of type, id and num ints plus an int big value.
/// </summary>
public class reward_t {
  public reward_t() { }
  public int big { get; set; }
  public int type { get; set; }
  public int id { get; set; }
  public int num { get; set; }
}
