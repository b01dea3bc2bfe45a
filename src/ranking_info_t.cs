/// <summary>
/// Ranking schedule. current_rid and lasttime_rid are Eventranking ids (0: none); current_table
/// picks which of addup_stamp_0/addup_stamp_1 is the last tally time. Stamps are unix times.
/// </summary>
public class ranking_info_t {
  public ranking_info_t() { }
  public int current_rid { get; set; }
  public int lasttime_rid { get; set; }
  public int current_table { get; set; }
  public int addup_stamp_0 { get; set; }
  public int addup_stamp_1 { get; set; }
  public int lasttime_stamp { get; set; }
  public int start_stamp { get; set; }
  public int end_stamp { get; set; }
}
