namespace Codex.Operation
{
	/// <summary>Build switches: the Japanese app (texts, prices, age checks) and the debug client (debug menu, logs).</summary>
	public static class CodexFlags
	{
		public static bool IS_LANGUAGE_JP = true;
		public static bool IS_DEBUG_MENU_USE = false;
	}
}
