/*
 * Second-reward element of a quest, with id, type and value integers.
 */
using System;

namespace Datapool.Staticdata
{
	public class Questlist_second_reward
	{
		public Int32 id { get; set; }
		public Int32 type { get; set; }
		public Int32 value { get; set; }
	}
}
