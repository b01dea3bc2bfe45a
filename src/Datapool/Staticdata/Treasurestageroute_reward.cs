/*
 * Reward element of a route, with id, type and value integers.
 */
using System;

namespace Datapool.Staticdata
{
	public class Treasurestageroute_reward
	{
		public Int32 id { get; set; }
		public Int32 type { get; set; }
		public Int32 value { get; set; }
	}
}
