/// <summary>
/// Map record: map_id, area_t and treasure_t arrays, and int start and clear stamps.
/// </summary>
public class map_t {
  public map_t() { }
  public int map_id { get; set; }
  public area_t[] area { get; set; }
  public treasure_t[] treasure { get; set; }
  public int start_stamp { get; set; }
  public int clear_stamp { get; set; }
}
