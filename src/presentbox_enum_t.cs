/// <summary>
/// Reply of present/enumerate: boxes not yet taken and the ones already received.
/// </summary>
public class presentbox_enum_t {
  public presentbox_enum_t() { }
  public presentbox_enum_box_t[] unread { get; set; }
  public presentbox_enum_box_t[] history { get; set; }
}
