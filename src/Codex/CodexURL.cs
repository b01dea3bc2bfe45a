/*
 * Holds the fixed base address of the API server used to fetch version information.
 */
namespace Codex
{
	public static class CodexURL
	{
		// APIサーバ - バージョン情報取得URL
		public static string VERSIONINFO_URL
		{
			get {
				string url;
					url = "http://api.sample-game.example/php-app/apsv/";
				return url;
			}
		}
	}
}
