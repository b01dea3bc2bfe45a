/*
 * Ranking reward tier bounded by rank_range_begin and rank_range_end, with message, eng_message
 * and an array of Ranking_reward_catalog_01_reward items.
 */
using System;

namespace Datapool.Staticdata
{
	public class Ranking_reward_catalog_01
	{
		public Int32 ID { get; set; }
		public String eng_message { get; set; }
		public String message { get; set; }
		public Int32 rank_range_begin { get; set; }
		public Int32 rank_range_end { get; set; }
		public Ranking_reward_catalog_01_reward[] reward { get; set; }
	}
}
