/// <summary>
/// One present box entry with the reward it holds.
/// </summary>
public class presentbox_enum_box_t {
  public presentbox_enum_box_t() { }
  public string box_id { get; set; }
  public string uid { get; set; }
  public int item_id { get; set; }
  public int item_type { get; set; }
  public int item_num { get; set; }
  public int cause_type { get; set; }
  public presentbox_enum_box_t_cause cause { get; set; }
  public int is_get { get; set; }
  public int is_open { get; set; }
  public int is_expire { get; set; }
  public int stamp { get; set; }
}
