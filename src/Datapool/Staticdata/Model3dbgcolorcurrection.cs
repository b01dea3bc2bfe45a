/*
 * Row holding a description and an array of Model3dbgcolorcurrection_frames values.
 */
using System;

namespace Datapool.Staticdata
{
	public class Model3dbgcolorcurrection
	{
		public Int32 ID { get; set; }
		public String description { get; set; }
		public Model3dbgcolorcurrection_frames[] frames { get; set; }
	}
}
