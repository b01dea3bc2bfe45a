/*
 * Camera setup row keyed by a string ID, with b_cam_offset_y, b_cam_posx, b_cam_posy and
 * b_cam_size_normal, and cam_d, cam_h and cam_horizontal integers.
 */
using System;

namespace Datapool.Staticdata
{
	public class Prefab_series
	{
		public String ID { get; set; }
		public Int32 b_cam_offset_y { get; set; }
		public Int32 b_cam_posx { get; set; }
		public Int32 b_cam_posy { get; set; }
		public Int32 b_cam_size_normal { get; set; }
		public Int32 cam_d { get; set; }
		public Int32 cam_h { get; set; }
		public Int32 cam_horizontal { get; set; }
	}
}
