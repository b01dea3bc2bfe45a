/*
 * Room row with an ID, a name and its _eng form.
 */
using System;

namespace Datapool.Staticdata
{
	public class Trophyroom
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
	}
}
