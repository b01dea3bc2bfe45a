/// <summary>
/// Device and user record: deviceType, separate iOS and Android token strings, userId, a
/// birthYearMonth string, cesaLimitAge and chargeMoneyThisMonth ints, and nativeTagName.
/// </summary>
public class people_get_t {
  public people_get_t() { }
  public int deviceType { get; set; }
  public string iosDeviceToken { get; set; }
  public string androidRegistrationId { get; set; }
  public int userId { get; set; }
  public string birthYearMonth { get; set; }
  public int cesaLimitAge { get; set; }
  public int chargeMoneyThisMonth { get; set; }
  public string nativeTagName { get; set; }
}
