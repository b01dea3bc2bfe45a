/// <summary>
/// id with try_num and spawn ints, the element type of map_t's treasure array.
/// </summary>
public class treasure_t {
  public treasure_t() { }
  public int id { get; set; }
  public int try_num { get; set; }
  public int spawn { get; set; }
}
