/// <summary>
/// User snapshot: name, rank, two int stamps, a user_counter_t counter group and a cache_gd_t
/// object.
/// </summary>
public class cache_userdata_t {
  public cache_userdata_t() { }
  public string name { get; set; }
  public int rank { get; set; }
  public user_counter_t counter { get; set; }
  public int login_stamp { get; set; }
  public int stamp { get; set; }
  public cache_gd_t gd { get; set; }
}
