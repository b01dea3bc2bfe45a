/*
 * Race row with a name and _eng name; ToString shows only ID and name, so ID 2 with name X gives
 * "[Race: ID=2, name=X]".
 */
using System;

namespace Datapool.Staticdata
{
	public class Race
	{
		public Int32 ID { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public override String ToString()
		{
			return string.Format("[Race: ID={0}, name={1}]", ID, name); 
		}
	}
}
