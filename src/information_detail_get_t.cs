/// <summary>
/// statusCode and url around a single info_entry_t held in responseBody.
/// </summary>
public class information_detail_get_t {
  public information_detail_get_t() { }
  public info_entry_t responseBody { get; set; }
  public int statusCode { get; set; }
  public string url { get; set; }
}
