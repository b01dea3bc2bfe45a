/// <summary>
/// Record of id and cnt with is_open and is_clear held as ints, not bools.
/// </summary>
public class otukai_t {
  public otukai_t() { }
  public int id { get; set; }
  public int is_open { get; set; }
  public int is_clear { get; set; }
  public int cnt { get; set; }
}
