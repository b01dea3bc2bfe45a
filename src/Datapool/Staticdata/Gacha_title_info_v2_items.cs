/*
 * Gacha item entry holding item id, item type, a double-precision percent and a rarity.
 */
using System;

namespace Datapool.Staticdata
{
	public class Gacha_title_info_v2_items
	{
		public Int32 item_id { get; set; }
		public Int32 item_type { get; set; }
		public Double percent { get; set; }
		public Int32 rarity { get; set; }
	}
}
