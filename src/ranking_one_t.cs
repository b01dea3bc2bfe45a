/// <summary>
/// One ranking row. rank is the place, p_rank the player's rank, mighty the clear count and gid
/// the guardian shown when deck is null.
/// </summary>
public class ranking_one_t {
  public ranking_one_t() { }
  public string uid { get; set; }
  public string name { get; set; }
  public int rank { get; set; }
  public int p_rank { get; set; }
  public int point { get; set; }
  public int mighty { get; set; }
  public int gid { get; set; }
  public ranking_one_deck_t deck { get; set; }
}
