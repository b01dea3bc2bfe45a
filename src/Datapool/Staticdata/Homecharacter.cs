/*
 * Home character row with character, face_diff, voice and tm_id integers, and name and message
 * strings, each with an _eng variant.
 */
using System;

namespace Datapool.Staticdata
{
	public class Homecharacter
	{
		public Int32 ID { get; set; }
		public Int32 character { get; set; }
		public Int32 face_diff { get; set; }
		public String message { get; set; }
		public String message_eng { get; set; }
		public String name { get; set; }
		public String name_eng { get; set; }
		public Int32 tm_id { get; set; }
		public Int32 voice { get; set; }
	}
}
