/// <summary>
/// statusCode and url around a paged info_responseBody_t held in responseBody.
/// </summary>
public class information_get_t {
  public information_get_t() { }
  public info_responseBody_t responseBody { get; set; }
  public int statusCode { get; set; }
  public string url { get; set; }
}
