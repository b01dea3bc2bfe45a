/*
 * Otukai row placed by map_id, x_grid and y_grid, with a name and _eng name, an explain string
 * array, and integer links adv_id, quest_id, group_id, drop_item and drop_guardian. Progress
 * fields are prog_goal, prog_target_type and prog_target_id, plus prog_region_type with two region
 * ids. It has a single open_id array with an is_open_or flag, not Questlist's four open_* arrays.
 * clear_type comes with a clear_id array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Otukailist
	{
		public Int32 ID { get; set; }
		public Int32 adv_id { get; set; }
		public Int32[] clear_id { get; set; }
		public Int32 clear_type { get; set; }
		public Int32 drop_guardian { get; set; }
		public Int32 drop_item { get; set; }
		public String[] explain { get; set; }
		public Int32 group_id { get; set; }
		public Int32 is_open_or { get; set; }
		public Int32 is_save { get; set; }
		public Int32 map_id { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32[] open_id { get; set; }
		public Int32 period_time { get; set; }
		public Int32 prog_goal { get; set; }
		public Int32 prog_region_id { get; set; }
		public Int32 prog_region_id2 { get; set; }
		public Int32 prog_region_type { get; set; }
		public Int32 prog_target_id { get; set; }
		public Int32 prog_target_type { get; set; }
		public Int32 q_item_drop_rate { get; set; }
		public Int32 quest_clear { get; set; }
		public Int32 quest_id { get; set; }
		public Int32 visible { get; set; }
		public Int32 x_grid { get; set; }
		public Int32 y_grid { get; set; }
	}
}
