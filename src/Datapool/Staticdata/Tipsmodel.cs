/*
 * Tip model row with prefab, name and flavor_text with _eng forms, rarity, and is_enable. tm_begin
 * and tm_end are single integers here, unlike the arrays in Timemanagement.
 */
using System;

namespace Datapool.Staticdata
{
	public class Tipsmodel
	{
		public Int32 ID { get; set; }
		public String flavor_text { get; set; }
		public String flavor_text_eng { get; set; }
		public Int32 is_enable { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public String prefab { get; set; }
		public Int32 rarity { get; set; }
		public Int32 tm_begin { get; set; }
		public Int32 tm_end { get; set; }
	}
}
