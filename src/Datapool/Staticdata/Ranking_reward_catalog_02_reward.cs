/*
 * Reward element of ranking catalog 02, with id, type and num integers.
 */
using System;

namespace Datapool.Staticdata
{
	public class Ranking_reward_catalog_02_reward
	{
		public Int32 id { get; set; }
		public Int32 num { get; set; }
		public Int32 type { get; set; }
	}
}
