/*
 * Badge row holding an ID with integer type and value.
 */
using System;

namespace Datapool.Staticdata
{
	public class Homebadgemanager
	{
		public Int32 ID { get; set; }
		public Int32 type { get; set; }
		public Int32 value { get; set; }
	}
}
