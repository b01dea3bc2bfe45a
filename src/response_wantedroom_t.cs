/// <summary>
/// One room found by RoomSearch, with its leader's guardian.
/// </summary>
public class response_wantedroom_t {
  public response_wantedroom_t() { }
  public string photon_room_id { get; set; }
  public string privatekey { get; set; }
  public int stage_id { get; set; }
  public int style_goal { get; set; }
  public int style_for { get; set; }
  public int member_num { get; set; }
  public string user_id { get; set; }
  public string user_name { get; set; }
  public int oucrown { get; set; }
  /// <summary>
  /// The leader's guardian arrives as three flat values (data id, level, unique id) rather than as
  /// a nested guardian record like roominfo_response_guardian_t.rawdata.
  /// </summary>
  public int leader_g_data_id { get; set; }
  public int leader_g_level { get; set; }
  public string leader_g_uuid { get; set; }
}
