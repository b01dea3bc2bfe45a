/*
 * Maps an ID to a motion_name string.
 */
using System;

namespace Datapool.Staticdata
{
	public class Model3dguardianaction
	{
		public Int32 ID { get; set; }
		public String motion_name { get; set; }
	}
}
