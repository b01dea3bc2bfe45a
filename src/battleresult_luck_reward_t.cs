/// <summary>
/// Luck value and nameplate together with an array of battleresult_item_t rewards.
/// </summary>
public class battleresult_luck_reward_t {
  public battleresult_luck_reward_t() { }
  public int luck { get; set; }
  public string nameplate { get; set; }
  public battleresult_item_t[] luck_reward { get; set; }
}
