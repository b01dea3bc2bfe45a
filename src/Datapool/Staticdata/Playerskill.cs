/*
 * Skill row with name, text and text_detail strings in base and _eng forms. It has need_rank,
 * series_id, step and use_point integers, and integer arrays for ability, rate, span and value.
 */
using System;

namespace Datapool.Staticdata
{
	public class Playerskill
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32 need_rank { get; set; }
		public Int32 series_id { get; set; }
		public Int32[] skill_ability { get; set; }
		/// <summary>
		/// Obsolete makes the compiler warn at each use of skill_effect and skill_type with the
		/// given message; the properties still exist and can still be set.
		/// </summary>
		[Obsolete("削除")]
		public Int32[] skill_effect { get; set; }
		public Int32[] skill_rate { get; set; }
		public Int32[] skill_span { get; set; }
		[Obsolete("削除")]
		public Int32[] skill_type { get; set; }
		public Int32[] skill_value { get; set; }
		public Int32 step { get; set; }
		public String text { get; set; }
		public String text_detail { get; set; }
		public String text_detail_eng { get; set; }
		public String text_eng { get; set; }
		public Int32 use_point { get; set; }
		/// <summary>
		/// Formats only the scalar fields; the skill arrays and text_detail strings are left out.
		/// string.Format renders a null argument as empty, so ID=7 with a null name gives
		/// "[Playerskill: ID=7, name=, ...]".
		/// </summary>
		public override String ToString ()
		{
			return string.Format ("[Playerskill: ID={0}, name={1}, name_eng={2}, need_rank={3}, series_id={4}, step={5}, text={6}, text_eng={7}, use_point={8}]",ID,name,name_eng,need_rank,series_id,step,text,text_eng,use_point);
		}
	}
}
