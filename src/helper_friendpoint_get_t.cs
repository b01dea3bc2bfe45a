/// <summary>
/// Four ints, friend_num, other_num, point and stamp, each 0 until set.
/// </summary>
public class helper_friendpoint_get_t {
  public helper_friendpoint_get_t() { }
  public int friend_num { get; set; }
  public int other_num { get; set; }
  public int point { get; set; }
  public int stamp { get; set; }
}
