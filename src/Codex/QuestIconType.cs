namespace Codex
{
	/// <summary>
	/// How far a quest errand has got, which picks its map icon (see
	/// QuestExtensions.GetQuestIconSpriteName): Start is the first errand of a quest, Complete a
	/// cleared one, InProgress any other. Hoka ("other") is no progress state at all.
	/// </summary>
	public enum QuestIconType
	{
		Start,
		InProgress,
		Complete,
		Hoka,
	}
}
