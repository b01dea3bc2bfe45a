/// <summary>
/// Two int statuses, receiptStatus and commitStatus, plus the reciptProductId string.
/// </summary>
public class purchase_commit_t {
  public purchase_commit_t() { }
  public int receiptStatus { get; set; }
  public string reciptProductId { get; set; }
  public int commitStatus { get; set; }
}
