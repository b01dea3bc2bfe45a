/// <summary>
/// current_id plus two int arrays, clear and otukai, each null until set.
/// </summary>
public class quest_clear_t {
  public quest_clear_t() { }
  public int current_id { get; set; }
  public int[] clear { get; set; }
  public int[] otukai { get; set; }
}
