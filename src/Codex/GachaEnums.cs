namespace Codex
{
	/// <summary>
	/// Which draw a gacha tab offers now (GachaScreen.FormatData): the daily free draw, a draw
	/// paid with a held ticket, or the normal one; EMPTY while undecided.
	/// </summary>
	public enum GACHA_STATE
	{
		EMPTY,
		NORMAL,
		DAILY,
		TICKET,
	}

	/// <summary>
	/// Gacha_title.consume_type as the small gacha view names it (the numbers of
	/// CONSTPARAM.Gacha_title.DEF_consume_type): anima is the magic-stone currency.
	/// </summary>
	public enum GACHA_CONSUME_TYPE
	{
		ANIMA_DAILY = 2,
		ANIMA = 4,
		TICKET = 5,
		QUPON = 6,
	}

	/// <summary>Gacha_title.bulkdraw: 1 is a single draw.</summary>
	public enum GACHA_BULKDRAW_FLAG
	{
		SINGLE = 1,
	}
}
