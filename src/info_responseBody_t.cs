/// <summary>
/// One page of info_entry_t entries with startIndex, itemsPerPage and totalResults counts.
/// </summary>
public class info_responseBody_t {
  public info_responseBody_t() { }
  public info_entry_t[] entry { get; set; }
  public int startIndex { get; set; }
  public int itemsPerPage { get; set; }
  public int totalResults { get; set; }
}
