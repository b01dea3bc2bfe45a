/// <summary>
/// Per-stage id with try, clear and speed counts and try_tm and clr_tm ints.
/// </summary>
public class stage_t {
  public stage_t() { }
  public int id { get; set; }
  public int try_num { get; set; }
  public int clr_num { get; set; }
  public int speed_num { get; set; }
  public int try_tm { get; set; }
  public int clr_tm { get; set; }
}
