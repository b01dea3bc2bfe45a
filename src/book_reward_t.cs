/// <summary>
/// Entry of id, cnt and reward; unlike book_reward_complete_t, reward here is a plain int.
/// </summary>
public class book_reward_t {
  public book_reward_t() { }
  public int id { get; set; }
  public int cnt { get; set; }
  public int reward { get; set; }
}
