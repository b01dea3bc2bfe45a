/*
 * Ranking row with name, image, link_rule and link_reward strings in base and _eng forms, and
 * around_me_num, high_num and limit_num. It also holds interval_min, last_time_id and a
 * count_stage_id array, plus a tm_id array instead of the single tm_id used elsewhere. Its target
 * array lists Trophyranking_target stage and point pairs.
 */
using System;

namespace Datapool.Staticdata
{
	public class Trophyranking
	{
		public Int32 ID { get; set; }
		public Int32 around_me_num { get; set; }
		public Int32[] count_stage_id { get; set; }
		public Int32 high_num { get; set; }
		public String image { get; set; }
		public Int32 interval_min { get; set; }
		public Int32 last_time_id { get; set; }
		public Int32 limit_num { get; set; }
		public String link_reward { get; set; }
		public String link_reward_eng { get; set; }
		public String link_rule { get; set; }
		public String link_rule_eng { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Trophyranking_target[] target { get; set; }
		public Int32[] tm_id { get; set; }
	}
}
