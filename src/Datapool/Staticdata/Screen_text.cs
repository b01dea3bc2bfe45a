/*
 * Text row with an ID and jp_text and en_text strings.
 */
using System;

namespace Datapool.Staticdata
{
	public class Screen_text
	{
		public Int32 ID { get; set; }
		public String en_text { get; set; }
		public String jp_text { get; set; }
	}
}
