using Codex.Matching;

namespace Codex
{
	/// <summary>
	/// What a battle screen is opened with: the room ("single" for a battle without a room), the
	/// stage, and for a multiplayer room the match settings (its play style says host or guest).
	/// </summary>
	public class GameInitializeData
	{
		public string roomId;
		public int stageId;
		public MatchingSetting setting;
	}
}
