/*
 * Help section row with detail and section_title text, each with an _eng variant, plus an integer
 * parent_id.
 */
using System;

namespace Datapool.Staticdata
{
	public class Helpsection
	{
		public Int32 ID { get; set; }
		public String detail { get; set; }
		public String detail_eng { get; set; }
		public Int32 parent_id { get; set; }
		public String section_title { get; set; }
		public String section_title_eng { get; set; }
	}
}
