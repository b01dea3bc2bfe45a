/// <summary>
/// Holds before and after exp and level, the gained getexp, a nameplate and xexp_bonus item
/// entries, each set independently of the others.
/// </summary>
public class battleresult_guardian_get_exp_t {
  public battleresult_guardian_get_exp_t() { }
  public string unique_id { get; set; }
  public battleresult_item_t[] xexp_bonus { get; set; }
  public int exp_before { get; set; }
  public int exp_after { get; set; }
  public int data_id { get; set; }
  public int getexp { get; set; }
  public int level_before { get; set; }
  public int level_after { get; set; }
  public string nameplate { get; set; }
}
