/*
 * Has the same three properties as Helpglossary but is a distinct type, so the two cannot be used
 * interchangeably.
 */
using System;

namespace Datapool.Staticdata
{
	public class Helpglossary_en
	{
		public Int32 ID { get; set; }
		public String TermInitials { get; set; }
		public String glossary { get; set; }
	}
}
