namespace Codex.Matching
{
	/// <summary>
	/// How a stage is played: alone, with NPC helpers, hosting a recruited room, or joining one.
	/// The first three keep the numbers of Codex.PlayStyle.
	/// </summary>
	public enum PlayStyle
	{
		Style_Single = 1,
		Style_MultiReq = 2,
		Style_MultiJoin = 3,
		Style_NPC_Multi = 4,
	}
}
