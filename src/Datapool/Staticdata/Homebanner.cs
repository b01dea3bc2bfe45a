/*
 * Home banner row with a banner string and integer jump_point, priority, type and tm_id.
 */
using System;

namespace Datapool.Staticdata
{
	public class Homebanner
	{
		public Int32 ID { get; set; }
		public String banner { get; set; }
		public Int32 jump_point { get; set; }
		public Int32 priority { get; set; }
		public Int32 tm_id { get; set; }
		public Int32 type { get; set; }
	}
}
