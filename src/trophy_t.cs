/// <summary>
/// Server state of one trophy; complete is 0 until the trophy is earned.
/// </summary>
public class trophy_t {
  public trophy_t() { }
  public int trophy_id { get; set; }
  public int complete { get; set; }
}
