/// <summary>
/// Stamina (AP) block of userdata. timeleft is seconds until the next point, interval the seconds
/// per point, nowtime the server's unix time.
/// </summary>
public class ap_column {
  public ap_column() { }
  public int current { get; set; }
  public int maximum { get; set; }
  public int timeleft { get; set; }
  public int interval { get; set; }
  public int nowtime { get; set; }
}
