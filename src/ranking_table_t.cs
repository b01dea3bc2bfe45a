/// <summary>
/// One period of a ranking: the top rows, the rows near the player and the player's own row.
/// </summary>
public class ranking_table_t {
  public ranking_table_t() { }
  public ranking_one_t[] top { get; set; }
  public ranking_one_t[] near { get; set; }
  public ranking_one_t[] self { get; set; }
}
