using System.Collections.Generic;

namespace Datapool.Staticdata
{
	/// <summary>
	/// A story (ADV) character row: its picture per expression mode, the mode shown when a page
	/// names none, and whether it is drawn with a shadow material (face_attribute names that
	/// material; "!A:B" picks face A with shadow B).
	/// </summary>
	public class Adv_chara
	{
		public int ID { get; set; }
		public Dictionary<int, string> mode { get; set; }
		public int mode_default { get; set; }
		public int is_visible_shadow { get; set; }
		public string face_attribute { get; set; }
	}
}
