/// <summary>
/// Twelve int members from ug to tn3, each starting at 0; t1 to t3 and tn1 to tn3 are separate
/// fields, not arrays, so they are read one by one.
/// </summary>
public class user_counter_gd_t {
  public user_counter_gd_t() { }
  public int ug { get; set; }
  public int rn { get; set; }
  public int rz { get; set; }
  public int lm { get; set; }
  public int dt { get; set; }
  public int d1 { get; set; }
  public int t1 { get; set; }
  public int t2 { get; set; }
  public int t3 { get; set; }
  public int tn1 { get; set; }
  public int tn2 { get; set; }
  public int tn3 { get; set; }
}
