/// <summary>
/// Entry of id and index holding one book_reward_complete_reward_t reward object.
/// </summary>
public class book_reward_complete_t {
  public book_reward_complete_t() { }
  public int id { get; set; }
  public int index { get; set; }
  public book_reward_complete_reward_t reward { get; set; }
}
