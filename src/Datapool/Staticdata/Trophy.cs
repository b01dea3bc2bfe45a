/*
 * Trophy row with image and image_mini, a name and _eng name, kind, position, room, visible, and
 * prog_id with prog_goal.
 */
using System;

namespace Datapool.Staticdata
{
	public class Trophy
	{
		public Int32 ID { get; set; }
		public String image { get; set; }
		public String image_mini { get; set; }
		public Int32 kind { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32 position { get; set; }
		public Int32 prog_goal { get; set; }
		public Int32 prog_id { get; set; }
		public Int32 room { get; set; }
		public Int32 visible { get; set; }
	}
}
