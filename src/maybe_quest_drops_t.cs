/// <summary>
/// One possible quest drop; DATAPOOL only keeps the array, no field is read.
/// </summary>
public class maybe_quest_drops_t {
  public maybe_quest_drops_t() { }
}
