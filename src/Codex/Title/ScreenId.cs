namespace Codex.Title
{
	/// <summary>Screen ids the gacha views open.</summary>
	public enum ScreenId
	{
		GuardianDetail = 25,
	}
}
