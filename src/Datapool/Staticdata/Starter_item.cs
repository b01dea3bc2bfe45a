/*
 * Starter row with all_gd_orb, all_magic_stone and all_ticket counts, gd_id and gd_level arrays,
 * and reward_id, reward_type and reward_value arrays. It also holds box_msg_jp and box_msg_en,
 * to_box and tm_id.
 */
using System;

namespace Datapool.Staticdata
{
	public class Starter_item
	{
		public Int32 ID { get; set; }
		public Int32 all_gd_orb { get; set; }
		public Int32 all_magic_stone { get; set; }
		public Int32 all_ticket { get; set; }
		public String box_msg_en { get; set; }
		public String box_msg_jp { get; set; }
		public Int32[] gd_id { get; set; }
		public Int32[] gd_level { get; set; }
		public Int32[] reward_id { get; set; }
		public Int32[] reward_type { get; set; }
		public Int32[] reward_value { get; set; }
		public Int32 tm_id { get; set; }
		public Int32 to_box { get; set; }
	}
}
