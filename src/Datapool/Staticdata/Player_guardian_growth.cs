/*
 * Growth row pairing an ID with an exp integer array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Player_guardian_growth
	{
		public Int32 ID { get; set; }
		public Int32[] exp { get; set; }
	}
}
