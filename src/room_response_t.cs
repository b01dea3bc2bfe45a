/// <summary>
/// The room the player is in (my_roominfo). country, style_goal and style_for are Roomrule
/// values; use_key is 1 when roomkey is required.
/// </summary>
public class room_response_t {
  public room_response_t() { }
  public string room_id { get; set; }
  public string roomkey { get; set; }
  public int use_key { get; set; }
  public int stage_id { get; set; }
  public int country { get; set; }
  public int style_goal { get; set; }
  public int style_for { get; set; }
  public room_response_owner_t owner { get; set; }
  public roominfo_response_guardian_t[] guardians { get; set; }
}
