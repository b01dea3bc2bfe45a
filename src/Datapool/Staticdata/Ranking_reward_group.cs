/*
 * Group row with a name, its _eng form, and a reward_catalog_id held as a string.
 */
using System;

namespace Datapool.Staticdata
{
	public class Ranking_reward_group
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public String reward_catalog_id { get; set; }
	}
}
