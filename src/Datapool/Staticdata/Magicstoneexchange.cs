/*
 * Exchange row with an ID, a name and a stone_num integer array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Magicstoneexchange
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public Int32[] stone_num { get; set; }
	}
}
