/// <summary>
/// Reply of present/extract: boxes taken, and boxes refused for lack of room or for expiry.
/// </summary>
public class presentbox_open_result_t {
  public presentbox_open_result_t() { }
  public presentbox_enum_box_t[] success { get; set; }
  public presentbox_enum_box_t[] fail_capacity { get; set; }
  public presentbox_enum_box_t[] fail_expire { get; set; }
}
