/// <summary>
/// One owned gear. gd_uid is the unique_id of the guardian wearing it, empty when unequipped;
/// rare is the number of open sub slots.
/// </summary>
public class gear_t {
  public gear_t() { }
  public string uid { get; set; }
  public string unique_id { get; set; }
  public string gd_uid { get; set; }
  public int gear_id { get; set; }
  public int rare { get; set; }
  public int lock_flg { get; set; }
  public int stamp { get; set; }
  public gear_mainslot_t[] mainslot { get; set; }
  public gear_subslot_t[] subslot { get; set; }
}
