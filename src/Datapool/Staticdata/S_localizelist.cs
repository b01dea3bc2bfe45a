/*
 * Localize row pairing an ID with name and name_en strings.
 */
using System;

namespace Datapool.Staticdata
{
	public class S_localizelist
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public String name_en { get; set; }
	}
}
