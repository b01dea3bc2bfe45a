/*
 * Gear rank row keyed by ID, with abs_value, proc_table, series and a rank_threshold integer
 * array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Gear_rank_table
	{
		public Int32 ID { get; set; }
		public Int32 abs_value { get; set; }
		public Int32 proc_table { get; set; }
		public Int32[] rank_threshold { get; set; }
		public Int32 series { get; set; }
	}
}
