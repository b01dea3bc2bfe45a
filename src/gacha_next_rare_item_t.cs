/// <summary>
/// Holds c and n as ints and r as an int array.
/// </summary>
public class gacha_next_rare_item_t {
  public gacha_next_rare_item_t() { }
  public int c { get; set; }
  public int[] r { get; set; }
  public int n { get; set; }
}
