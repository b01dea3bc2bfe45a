namespace Codex.CountUp
{
	/// <summary>Which header value a count-up animates.</summary>
	public enum STATUS_UPDATE_EFFECT
	{
		NONE,
		COIN,
		EXP,
		RANK,
		STAMINA,
	}
}
