/// <summary>
/// Owner of a room.
/// </summary>
public class room_response_owner_t {
  public room_response_owner_t() { }
  public string uid { get; set; }
}
