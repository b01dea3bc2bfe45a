/*
 * Row with an ID, a name string and an integer type.
 */
using System;

namespace Datapool.Staticdata
{
	public class Se
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public Int32 type { get; set; }
	}
}
