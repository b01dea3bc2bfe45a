/// <summary>
/// Reply of session/bridge/goodbye: the tags posted to the contact page and the paid coins held.
/// </summary>
public class goodbye_t {
  public goodbye_t() { }
  public int hasPaidCoins { get; set; }
  public string nativeTagName { get; set; }
  public string keyTagName { get; set; }
}
