/*
 * Same shape as catalog 01 but a distinct type: a rank range, message, eng_message and
 * Ranking_reward_catalog_06_reward items.
 */
using System;

namespace Datapool.Staticdata
{
	public class Ranking_reward_catalog_06
	{
		public Int32 ID { get; set; }
		public String eng_message { get; set; }
		public String message { get; set; }
		public Int32 rank_range_begin { get; set; }
		public Int32 rank_range_end { get; set; }
		public Ranking_reward_catalog_06_reward[] reward { get; set; }
	}
}
