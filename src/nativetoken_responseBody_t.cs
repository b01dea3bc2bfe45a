/// <summary>
/// Wraps one string, nativeToken, which is null until assigned.
/// </summary>
public class nativetoken_responseBody_t {
  public nativetoken_responseBody_t() { }
  public string nativeToken { get; set; }
}
