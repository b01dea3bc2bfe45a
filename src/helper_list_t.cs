/// <summary>
/// One helper offered by helper/enumerate: its owner and the guardian it lends.
/// </summary>
public class helper_list_t {
  public helper_list_t() { }
  public string uid { get; set; }
  public string name { get; set; }
  public int is_friend { get; set; }
  public int is_used { get; set; }
  public user_counter_t counter { get; set; }
  public helper_gd_t gd { get; set; }
}
