/*
 * Screen configuration row with prefab_name and bgimage_key, header text in two forms, and Int32
 * flags for back, back key, background, header, menu and status. It also holds screen_key,
 * screen_group, screen_cache, from_load and transition_type.
 */
using System;

namespace Datapool.Staticdata
{
	/// <summary>
	/// Serializable lets the runtime's field-based serializers store the type, covering the
	/// auto-property backing fields and screen_name.
	/// </summary>
	[Serializable]
	public class Screensetting
	{
		public Int32 ID { get; set; }
		public String bgimage_key { get; set; }
		public Int32 from_load { get; set; }
		public String header_text { get; set; }
		public String header_text_eng { get; set; }
		public Int32 is_back { get; set; }
		public Int32 is_back_key { get; set; }
		public Int32 is_background { get; set; }
		public Int32 is_header { get; set; }
		public Int32 is_menu { get; set; }
		public Int32 is_status { get; set; }
		public String prefab_name { get; set; }
		public Int32 screen_cache { get; set; }
		public Int32 screen_group { get; set; }
		public Int32 screen_key { get; set; }
		public Int32 transition_type { get; set; }
		/// <summary>
		/// screen_name starts as an empty string and is set from prefab_name only inside ToString.
		/// </summary>
		public string screen_name = string.Empty;
		/// <summary>
		/// Writes prefab_name into screen_name before formatting, so calling it changes state. The
		/// text omits header_text_eng, is_back_key, is_background, is_status, screen_cache,
		/// screen_group and transition_type.
		/// </summary>
		public override String ToString()
		{
			screen_name = prefab_name;
			return string.Format("[Screensetting: ID={0}, bgimage_key={1}, from_load={2}, header_text={3}, is_back={4}, is_header={5}, is_menu={6}, prefab_name={7}, screen_key={8}]",ID,bgimage_key,from_load,header_text,is_back,is_header,is_menu,prefab_name,screen_key);
		}
	}
}
