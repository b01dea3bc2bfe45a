namespace Codex
{
	/// <summary>
	/// Addresses the client talks to. BootScreen fills the server ones from the server list it
	/// fetches (the Android fields of the chosen item); until then they are empty. The detail, terms
	/// and bridge page addresses are not handed out by the server list and stay empty here.
	/// </summary>
	public static class DatapoolApi
	{
		// Battle server (RequestBattle) and app server (RequestApp).
		public static string GAME_SERVER_URL = string.Empty;
		public static string APP_GAME_SERVER_URL = string.Empty;

		public static string DALTALOR_BRIDGE_URL = string.Empty;
		public static string DALTALOR_BRIDGE_WEBSITE_URL = string.Empty;
		public static string DALTALOR_BRIDGE_BACKUP_URL = string.Empty;
		public static string DALTALOR_BRIDGE_INHERITING_URL = string.Empty;
		public static string DALTALOR_TERMS = string.Empty;
		public static string DALTALOR_POLICIES = string.Empty;

		public static string APP_STORE_URL = string.Empty;
		public static string GOOGLE_PLAY_URL = string.Empty;
		public static string APP_STORE_REVIEW_URL = string.Empty;
		public static string GOOGLE_PLAY_REVIEW_URL = string.Empty;

		public static string GACHA_DETAIL_URL = string.Empty;
		public static string EVENT_DETAIL_URL = string.Empty;
	}
}
