/// <summary>
/// Why a present was given. id -1 carries its own jp/en text; otherwise t picks the table id is
/// looked up in (1 login bonus, 2 first meeting, 3 guardian, 4 purchase) and opt holds the day.
/// </summary>
public class presentbox_enum_box_t_cause {
  public presentbox_enum_box_t_cause() { }
  public int id { get; set; }
  public int t { get; set; }
  public string opt { get; set; }
  public string jp { get; set; }
  public string en { get; set; }
}
