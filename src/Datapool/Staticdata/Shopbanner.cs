/*
 * Shop banner row with banner, priority, tm_id and a shop_sell_id integer array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Shopbanner
	{
		public Int32 ID { get; set; }
		public String banner { get; set; }
		public Int32 priority { get; set; }
		public Int32[] shop_sell_id { get; set; }
		public Int32 tm_id { get; set; }
	}
}
