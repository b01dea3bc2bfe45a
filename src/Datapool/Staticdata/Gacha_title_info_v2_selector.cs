/*
 * Selector row with integer g_id, loop_n and lot_n, a 64-bit q array and an integer region array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Gacha_title_info_v2_selector
	{
		public Int32 g_id { get; set; }
		public Int32 loop_n { get; set; }
		public Int32 lot_n { get; set; }
		public Int64[] q { get; set; }
		public Int32[] region { get; set; }
	}
}
