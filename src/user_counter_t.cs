/// <summary>
/// Groups seven objects, tot, btl, mlt, map, gd, oth and trp, each its own class; each is null
/// until assigned, so reading a nested int needs a null check first.
/// </summary>
public class user_counter_t {
  public user_counter_t() { }
  public user_counter_tot_t tot { get; set; }
  public user_counter_btl_t btl { get; set; }
  public user_counter_mlt_t mlt { get; set; }
  public user_counter_map_t map { get; set; }
  public user_counter_gd_t gd { get; set; }
  public user_counter_oth_t oth { get; set; }
  public user_counter_trp_t trp { get; set; }
}
