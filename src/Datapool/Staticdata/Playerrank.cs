/*
 * Rank row with total_exp, the formation_max, friend_max, gd_max and stamina_max values, and
 * ps_point.
 */
using System;

namespace Datapool.Staticdata
{
	public class Playerrank
	{
		public Int32 ID { get; set; }
		public Int32 formation_max { get; set; }
		public Int32 friend_max { get; set; }
		public Int32 gd_max { get; set; }
		public Int32 ps_point { get; set; }
		public Int32 stamina_max { get; set; }
		public Int32 total_exp { get; set; }
	}
}
