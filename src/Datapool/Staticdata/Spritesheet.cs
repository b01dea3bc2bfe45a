/*
 * Maps an ID to a tpsheet string.
 */
using System;

namespace Datapool.Staticdata
{
	public class Spritesheet
	{
		public Int32 ID { get; set; }
		public String tpsheet { get; set; }
	}
}
