/// <summary>
/// qid and oid with bef and aft int values for one entry.
/// </summary>
public class quest_otukai_progress_t {
  public quest_otukai_progress_t() { }
  public int qid { get; set; }
  public int oid { get; set; }
  public int bef { get; set; }
  public int aft { get; set; }
}
