namespace Codex
{
	/// <summary>
	/// Addresses the client talks to. BootScreen fills the server ones from the server list it
	/// fetches (the Android fields of the chosen item); until then they are empty. The detail
	/// addresses are not handed out by the server list and stay empty here; the terms, policy,
	/// backup and account-transfer pages are on the bridge website (backup and transfer formatted
	/// with the device's UUID as {0} and its device type as {1}).
	/// </summary>
	public static class DatapoolApi
	{
		// Battle server (RequestBattle) and app server (RequestApp).
		public static string GAME_SERVER_URL = string.Empty;
		public static string APP_GAME_SERVER_URL = string.Empty;

		public static string DALTALOR_BRIDGE_URL = string.Empty;
		public static string DALTALOR_BRIDGE_WEBSITE_URL = string.Empty;
		public static string DALTALOR_BRIDGE_BACKUP_URL { get { return DALTALOR_BRIDGE_WEBSITE_URL + "/backup?uuid={0}&deviceType={1}"; } }
		public static string DALTALOR_BRIDGE_INHERITING_URL { get { return DALTALOR_BRIDGE_WEBSITE_URL + "/inheriting?uuid={0}&deviceType={1}"; } }
		public static string DALTALOR_TERMS { get { return DALTALOR_BRIDGE_WEBSITE_URL + "/terms"; } }
		public static string DALTALOR_POLICIES { get { return DALTALOR_BRIDGE_WEBSITE_URL + "/privacy"; } }

		public static string APP_STORE_URL = string.Empty;
		public static string GOOGLE_PLAY_URL = string.Empty;
		public static string APP_STORE_REVIEW_URL = string.Empty;
		public static string GOOGLE_PLAY_REVIEW_URL = string.Empty;

		public static string GACHA_DETAIL_URL = string.Empty;
		public static string EVENT_DETAIL_URL = string.Empty;
	}
}
