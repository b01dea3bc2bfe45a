/// <summary>
/// Event points gained by the last battle.
/// </summary>
public class ranking_event_point_t {
  public ranking_event_point_t() { }
  public int reward { get; set; }
}
