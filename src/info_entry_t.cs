/// <summary>
/// Notice entry with category, title, body and URL strings; startAt, endAt and createAt are
/// strings, not dates, so comparing them as times needs parsing first.
/// </summary>
public class info_entry_t {
  public info_entry_t() { }
  public int infoId { get; set; }
  public string gameName { get; set; }
  public string gameShortName { get; set; }
  public string gameSmallIconUrl { get; set; }
  public int infoCategoryId { get; set; }
  public string infoCategoryName { get; set; }
  public string infoTitle { get; set; }
  public string startAt { get; set; }
  public string endAt { get; set; }
  public string createAt { get; set; }
  public string infoBody { get; set; }
  public string infoImageUrl { get; set; }
}
