namespace Codex
{
	/// <summary>The account bridge (native session) the login goes through.</summary>
	public static class BridgeConnection
	{
		/// <summary>A native session, kept by TemporarilySaved.lastErrorSession when it failed.</summary>
		public class NativeSessionParam
		{
		}
	}
}
