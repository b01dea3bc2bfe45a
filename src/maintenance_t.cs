/// <summary>
/// Server status from session/gamestatus; photon_server is the Photonsvlist key to connect to.
/// </summary>
public class maintenance_t {
  public maintenance_t() { }
  public string photon_server { get; set; }
}
