/// <summary>
/// Partner record: nameplate and uid strings, ints first and friend, a long friend_id unlike the
/// other numbers, and guardian fields prefixed gd.
/// </summary>
public class battleresult_partners_t {
  public battleresult_partners_t() { }
  public string nameplate { get; set; }
  public int first { get; set; }
  public int friend { get; set; }
  public long friend_id { get; set; }
  public string uid { get; set; }
  public string gd_unique { get; set; }
  public int gd_data_id { get; set; }
  public int gd_level { get; set; }
  public int ucrown { get; set; }
}
