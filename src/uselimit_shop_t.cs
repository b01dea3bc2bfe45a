/// <summary>
/// uid and sdname strings with an itemid, a count and a stamp int.
/// </summary>
public class uselimit_shop_t {
  public uselimit_shop_t() { }
  public string uid { get; set; }
  public string sdname { get; set; }
  public int itemid { get; set; }
  public int count { get; set; }
  public int stamp { get; set; }
}
