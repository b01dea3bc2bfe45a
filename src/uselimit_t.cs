/// <summary>
/// Two arrays of the same uselimit_shop_t shape: shop and gacha.
/// </summary>
public class uselimit_t {
  public uselimit_t() { }
  public uselimit_shop_t[] shop { get; set; }
  public uselimit_shop_t[] gacha { get; set; }
}
