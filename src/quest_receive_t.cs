/// <summary>
/// quest_id with its otukai_t entries and three int stamps: start, limit and clear.
/// </summary>
public class quest_receive_t {
  public quest_receive_t() { }
  public int quest_id { get; set; }
  public otukai_t[] otukai { get; set; }
  public int start_stamp { get; set; }
  public int limit_stamp { get; set; }
  public int clear_stamp { get; set; }
}
