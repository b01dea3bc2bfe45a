/*
 * Pair of mag and rate integers with no ID of its own.
 */
using System;

namespace Datapool.Staticdata
{
	public class Stagelist_gdexp
	{
		public Int32 mag { get; set; }
		public Int32 rate { get; set; }
	}
}
