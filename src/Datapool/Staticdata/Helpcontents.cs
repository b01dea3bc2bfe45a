/*
 * Help contents row pairing an ID with a title and its _eng variant.
 */
using System;

namespace Datapool.Staticdata
{
	public class Helpcontents
	{
		public Int32 ID { get; set; }
		public String title { get; set; }
		public String title_eng { get; set; }
	}
}
