namespace Codex.Battle
{
	/// <summary>Screens a finished multiplayer battle goes to.</summary>
	public static class MainWindow
	{
		public enum ENUM
		{
			RewardMenu = 35,
		}
	}
}
