/*
 * One frame of Single channel values: r, g and b with ri, and ar, ag and ab with ai.
 */
using System;

namespace Datapool.Staticdata
{
	public class Model3dbgcolorcurrection_frames
	{
		public Single ab { get; set; }
		public Single ag { get; set; }
		public Single ai { get; set; }
		public Single ar { get; set; }
		public Single b { get; set; }
		public Single g { get; set; }
		public Single r { get; set; }
		public Single ri { get; set; }
	}
}
