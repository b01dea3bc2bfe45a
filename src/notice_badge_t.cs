/// <summary>
/// Home badge counts; the client only keeps the object, no field is read.
/// </summary>
public class notice_badge_t {
  public notice_badge_t() { }
}
