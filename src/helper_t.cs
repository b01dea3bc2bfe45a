/// <summary>
/// Reply of helper/enumerate.
/// </summary>
public class helper_t {
  public helper_t() { }
  public helper_list_t[] helper_list { get; set; }
}
