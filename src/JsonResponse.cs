/// <summary>
/// Reply envelope pieces; Error is what a battle reply carries in DATAPOOL.error.
/// </summary>
public class JsonResponse {
  public JsonResponse() { }

  /// <summary>
  /// message is shown as is in a dialog.
  /// </summary>
  public class Error {
    public Error() { }
    public string message { get; set; }
  }
}
