namespace Codex.Quest
{
	/// <summary>The tabs of the quest list, by tab index (QuestListScreen.OnClickTab).</summary>
	public enum MapCategoryEnum
	{
		QuestEvent = 0,
		QuestMain = 1,
		QuestSide = 2,
		QuestClear = 3,
	}
}
