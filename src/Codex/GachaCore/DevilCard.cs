namespace Codex.GachaCore
{
	/// <summary>
	/// Draw costs (Gacha_title.consume_type, numbered as CONSTPARAM.Gacha_title.DEF_consume_type)
	/// as the normal gacha view names them.
	/// </summary>
	public static class DevilCard
	{
		public static class ENUM_ID
		{
			/// <summary>The daily draw paid with magic stones.</summary>
			public const int STONE_DAILY = 2;
			/// <summary>The normal draw paid with magic stones.</summary>
			public const int TICKET_GACHA = 4;
			/// <summary>A draw paid with a gacha ticket.</summary>
			public const int GOLD_TICKET = 5;
			/// <summary>A draw paid with a quota (coupon).</summary>
			public const int TICKET = 6;
		}
	}
}
