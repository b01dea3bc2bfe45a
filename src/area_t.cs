/// <summary>
/// Area record pairing an id with its stage_t entries and three tid arrays.
/// </summary>
public class area_t {
  public area_t() { }
  public int id { get; set; }
  public stage_t[] stage { get; set; }
  public int[] tid_clear { get; set; }
  public int[] tid_open { get; set; }
  public int[] tid_new { get; set; }
}
