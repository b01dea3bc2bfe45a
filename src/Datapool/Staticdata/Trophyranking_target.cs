/*
 * Pairs a stage_id with a point value.
 */
using System;

namespace Datapool.Staticdata
{
	public class Trophyranking_target
	{
		public Int32 point { get; set; }
		public Int32 stage_id { get; set; }
	}
}
