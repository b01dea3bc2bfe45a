/*
 * Description row with an ID and description text plus its _eng variant.
 */
using System;

namespace Datapool.Staticdata
{
	public class Passiveexplain
	{
		public Int32 ID { get; set; }
		public String description { get; set; }
		public String description_eng { get; set; }
	}
}
