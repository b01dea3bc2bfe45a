/// <summary>
/// Reward triple of id, num and type, nested inside book_reward_complete_t.
/// </summary>
public class book_reward_complete_reward_t {
  public book_reward_complete_reward_t() { }
  public int id { get; set; }
  public int num { get; set; }
  public int type { get; set; }
}
