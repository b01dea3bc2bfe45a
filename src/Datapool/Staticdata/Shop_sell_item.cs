/*
 * Item element of a shop product, with id, type and num integers.
 */
using System;

namespace Datapool.Staticdata
{
	public class Shop_sell_item
	{
		public Int32 id { get; set; }
		public Int32 num { get; set; }
		public Int32 type { get; set; }
	}
}
