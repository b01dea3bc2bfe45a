/// <summary>
/// Per-uid int arrays encount and have plus an array of book_reward_t entries.
/// </summary>
public class dictionary_t {
  public dictionary_t() { }
  public string uid { get; set; }
  public int[] encount { get; set; }
  public int[] have { get; set; }
  public book_reward_t[] book_reward { get; set; }
}
