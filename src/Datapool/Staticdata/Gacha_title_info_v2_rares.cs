/*
 * Rarity entry pairing a rarity with a double percent and a 64-bit q.
 */
using System;

namespace Datapool.Staticdata
{
	public class Gacha_title_info_v2_rares
	{
		public Double percent { get; set; }
		public Int64 q { get; set; }
		public Int32 rarity { get; set; }
	}
}
