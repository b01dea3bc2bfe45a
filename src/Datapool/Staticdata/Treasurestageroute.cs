/*
 * Route row with icon_type, map_id and an array of Treasurestageroute_reward items.
 */
using System;

namespace Datapool.Staticdata
{
	public class Treasurestageroute
	{
		public Int32 ID { get; set; }
		public Int32 icon_type { get; set; }
		public Int32 map_id { get; set; }
		public Treasurestageroute_reward[] reward { get; set; }
	}
}
