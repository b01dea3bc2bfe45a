namespace Codex.CountUp
{
	/// <summary>Which header value a count-up animates.</summary>
	public enum STATUS_UPDATE_EFFECT
	{
		NONE,
		COIN,
		EXP,
		// The rank gauge's count-up: its callers set EXP (exp from/to, rank before/after), the
		// header's effect reads RANK.
		RANK = EXP,
		STAMINA,
	}
}
