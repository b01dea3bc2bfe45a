/*
 * Treasure row on map_id at pos_x and pos_y, with a name and _eng name, cool_time, exec_num and
 * play_limit. It carries the four open_* arrays shared with Maplist and Questlist, a big_hit
 * array, and reward_id, reward_type, reward_value and reward_denominator arrays.
 */
using System;

namespace Datapool.Staticdata
{
	public class Treasurelist
	{
		public Int32 ID { get; set; }
		public Int32[] big_hit { get; set; }
		public Int32 cool_time { get; set; }
		public Int32 exec_num { get; set; }
		public Int32 map_id { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32[] open_id2 { get; set; }
		public Int32[] open_id { get; set; }
		public Int32[] open_or_id { get; set; }
		public Int32[] open_type { get; set; }
		public Int32 play_limit { get; set; }
		public Int32 pos_x { get; set; }
		public Int32 pos_y { get; set; }
		/// <summary>
		/// The four reward_* arrays are separate properties whose lengths can differ, so code
		/// indexing them together has to bound each one.
		/// </summary>
		public Int32[] reward_denominator { get; set; }
		public Int32[] reward_id { get; set; }
		public Int32[] reward_type { get; set; }
		public Int32[] reward_value { get; set; }
	}
}
