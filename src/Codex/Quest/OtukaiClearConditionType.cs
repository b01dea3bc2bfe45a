namespace Codex.Quest
{
	/// <summary>
	/// Otukailist.clear_type values read by name. QUEST_CLEAR is a quest's closing story errand
	/// (started from the map); a COUNT errand counts clears of the stages in its clear_id.
	/// </summary>
	public enum OtukaiClearConditionType
	{
		QUEST_CLEAR = 6,
		COUNT = 7,
	}
}
