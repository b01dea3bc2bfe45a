/*
 * Map row with a name and _eng name, map_width and map_height, pos_x and pos_y, camera_pos_x and
 * camera_pos_y, and a cloud_id. It also holds integer arrays for area_id and treasure_id, plus the
 * open_type, open_id, open_id2 and open_or_id arrays that Questlist and Treasurelist also carry.
 */
using System;

namespace Datapool.Staticdata
{
	public class Maplist
	{
		public Int32 ID { get; set; }
		public Int32[] area_id { get; set; }
		public Int32 camera_pos_x { get; set; }
		public Int32 camera_pos_y { get; set; }
		public Int32 cloud_id { get; set; }
		public Int32 map_height { get; set; }
		public Int32 map_width { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32[] open_id2 { get; set; }
		public Int32[] open_id { get; set; }
		public Int32[] open_or_id { get; set; }
		public Int32[] open_type { get; set; }
		public Int32 pos_x { get; set; }
		public Int32 pos_y { get; set; }
		public Int32[] treasure_id { get; set; }
	}
}
