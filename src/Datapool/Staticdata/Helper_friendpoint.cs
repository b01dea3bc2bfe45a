/*
 * Row giving an ID and a name an integer point value.
 */
using System;

namespace Datapool.Staticdata
{
	public class Helper_friendpoint
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public Int32 point { get; set; }
	}
}
