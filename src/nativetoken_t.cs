/// <summary>
/// Pairs an int statusCode with a nativetoken_responseBody_t holding the nativeToken string.
/// </summary>
public class nativetoken_t {
  public nativetoken_t() { }
  public nativetoken_responseBody_t responseBody { get; set; }
  public int statusCode { get; set; }
}
