/*
 * Result code row keyed by a string ID, with name, back_key, message and its _eng form, and a
 * param string array.
 */
using System;

namespace Datapool.Staticdata
{
	public class Result_code
	{
		public String ID { get; set; }
		public String back_key { get; set; }
		public String message { get; set; }
		public String message_eng { get; set; }
		public String name { get; set; }
		public String[] param { get; set; }
	}
}
