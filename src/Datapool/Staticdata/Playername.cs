/*
 * Row with an ID and a username, plus its username_en variant.
 */
using System;

namespace Datapool.Staticdata
{
	public class Playername
	{
		public Int32 ID { get; set; }
		public String username { get; set; }
		public String username_en { get; set; }
	}
}
