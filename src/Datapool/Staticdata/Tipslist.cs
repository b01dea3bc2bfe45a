/*
 * Tip row with a sprite name, a use_type and an Int32 isAssetBundle value.
 */
using System;

namespace Datapool.Staticdata
{
	public class Tipslist
	{
		public Int32 ID { get; set; }
		public Int32 isAssetBundle { get; set; }
		public String sprite { get; set; }
		public Int32 use_type { get; set; }
	}
}
