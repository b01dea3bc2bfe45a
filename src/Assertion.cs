/// <summary>
/// Holds a static ensure method taking a condition and optional message.
/// </summary>
public class Assertion {
	public static void ensure(bool judge, string message = null) { }
}
