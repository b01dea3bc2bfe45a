/*
 * Login bonus group row with a name and its _eng form, bg_name and catalog_tab strings, and
 * integer as_comeback, is_loop, priority, tm_id and type. as_comeback and is_loop are Int32, not
 * bool.
 */
using System;

namespace Datapool.Staticdata
{
	public class Loginbonus_group
	{
		public Int32 ID { get; set; }
		public Int32 as_comeback { get; set; }
		public String bg_name { get; set; }
		public String catalog_tab { get; set; }
		public Int32 is_loop { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32 priority { get; set; }
		public Int32 tm_id { get; set; }
		public Int32 type { get; set; }
	}
}
