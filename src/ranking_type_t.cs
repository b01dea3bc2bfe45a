/// <summary>
/// Reply of ranking/event and ranking/trophy: the schedule and the current and last periods.
/// </summary>
public class ranking_type_t {
  public ranking_type_t() { }
  public ranking_info_t info { get; set; }
  public ranking_table_t current { get; set; }
  public ranking_table_t lasttime { get; set; }
}
