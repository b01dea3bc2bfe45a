/*
 * Glossary row holding an ID, a TermInitials string and the glossary text.
 */
using System;

namespace Datapool.Staticdata
{
	public class Helpglossary
	{
		public Int32 ID { get; set; }
		public String TermInitials { get; set; }
		public String glossary { get; set; }
	}
}
