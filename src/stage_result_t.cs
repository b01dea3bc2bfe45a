/// <summary>
/// Five reward_t arrays, one per category such as clear or drop, plus new_encount ids.
/// </summary>
public class stage_result_t {
  public stage_result_t() { }
  public reward_t[] clear { get; set; }
  public reward_t[] first_clear { get; set; }
  public reward_t[] speed { get; set; }
  public reward_t[] no_continue { get; set; }
  public reward_t[] drop { get; set; }
  public int[] new_encount { get; set; }
}
