/*
 * Quest row placed by map_id, area_id, x_grid and y_grid. It has name, explain and owner_name in
 * base and _eng forms, face_icon and initial strings, and links such as adv_id, tm_id and the
 * otukai_id array. Rewards come in two shapes. One is the first_reward and second_reward arrays of
 * id, type and value rows, each with its own player exp integer. The other is three separate
 * reward_id, reward_type and reward_value arrays, whose lengths nothing here keeps equal. Like
 * Maplist and Treasurelist, it carries the four open_* arrays. is_recommend, is_repeat, is_route
 * and visible are Int32.
 */
using System;

namespace Datapool.Staticdata
{
	public class Questlist
	{
		public Int32 ID { get; set; }
		public Int32 adv_id { get; set; }
		public Int32 area_id { get; set; }
		public Int32 end_time { get; set; }
		public String explain { get; set; }
		public String explain_eng { get; set; }
		public String face_icon { get; set; }
		public Int32 first_player_exp { get; set; }
		/// <summary>
		/// Questlist_first_reward and Questlist_second_reward have identical properties but are
		/// distinct types, so code handling both needs separate paths or a conversion.
		/// </summary>
		public Questlist_first_reward[] first_reward { get; set; }
		public String initial { get; set; }
		public Int32 is_recommend { get; set; }
		public Int32 is_repeat { get; set; }
		public Int32 is_route { get; set; }
		public Int32 map_id { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32[] open_id2 { get; set; }
		public Int32[] open_id { get; set; }
		public Int32[] open_or_id { get; set; }
		public Int32[] open_type { get; set; }
		public Int32[] otukai_id { get; set; }
		public String owner_name { get; set; }
		public String owner_name_eng { get; set; }
		public Int32 period_time { get; set; }
		public Int32 q_num { get; set; }
		public Int32[] reward_id { get; set; }
		public Int32[] reward_type { get; set; }
		public Int32[] reward_value { get; set; }
		public Int32 second_player_exp { get; set; }
		public Questlist_second_reward[] second_reward { get; set; }
		public Int32 tm_id { get; set; }
		public Int32 type { get; set; }
		public Int32 visible { get; set; }
		public Int32 x_grid { get; set; }
		public Int32 y_grid { get; set; }
	}
}
