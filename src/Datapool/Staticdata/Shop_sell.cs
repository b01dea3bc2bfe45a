/*
 * Shop product row with product_id, message, message_pack_result and icon strings, and a price
 * integer array with pricelocale and pricekari strings. It holds coin and coinFree amounts with
 * their names, buylimit, reset_stamp, priority, group_id and tm_id, and an array of Shop_sell_item
 * contents.
 */
using System;

namespace Datapool.Staticdata
{
	public class Shop_sell
	{
		public Int32 ID { get; set; }
		public Int32 buylimit { get; set; }
		public Int32 coin { get; set; }
		public Int32 coinFree { get; set; }
		public String coinFreeName { get; set; }
		public String coinName { get; set; }
		public Int32 coin_use { get; set; }
		public Int32 group_id { get; set; }
		public String icon { get; set; }
		public Int32 is_badge { get; set; }
		public Int32 is_debug { get; set; }
		public Int32 is_enable { get; set; }
		public Int32 is_jp { get; set; }
		public Shop_sell_item[] item { get; set; }
		public String message { get; set; }
		public String message_pack_result { get; set; }
		public Int32[] price { get; set; }
		public String pricekari { get; set; }
		public String pricelocale { get; set; }
		public Int32 priority { get; set; }
		public String product_id { get; set; }
		public Int32 reset_stamp { get; set; }
		public Int32 tm_id { get; set; }

		/// <summary>
		/// These enums are not the property types, since is_enable, is_debug and is_jp are Int32,
		/// so comparing needs a cast. For example, (ENABLE_FLAG)row.is_enable == ENABLE_FLAG.ENABLE
		/// holds for 1, while a stored 2 casts to an unnamed value matching neither member.
		/// </summary>
		public enum ENABLE_FLAG { DISABLE = 0, ENABLE = 1 }
		public enum DEBUG_FLAG { OFF = 0, ON = 1 }
		public enum JP_FLAG { OFF = 0, ON = 1 }
	}
}
