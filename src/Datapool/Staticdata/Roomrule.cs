/*
 * Room rule row with button text and its _eng form, a define_id and a room_condition_type.
 */
using System;

namespace Datapool.Staticdata
{
	public class Roomrule
	{
		public Int32 ID { get; set; }
		public String button_text { get; set; }
		public String button_text_eng { get; set; }
		public Int32 define_id { get; set; }
		public Int32 room_condition_type { get; set; }
	}
}
