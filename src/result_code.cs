/// <summary>
/// Result code block of a reply; DATAPOOL only keeps the object, no field is read.
/// </summary>
public class result_code {
  public result_code() { }
}
