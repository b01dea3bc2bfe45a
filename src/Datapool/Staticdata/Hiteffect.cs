/*
 * Row of hit-effect settings grouped by name prefix, with properties declared in name order. The
 * ae_ep_def_* and ae_pe_def_* groups each carry an effect, an id, a scale, a null-name string, and
 * Single fx and motion delays. The ae_pe_def group also has numbered camera-work slots and
 * point-camera span timings. ge_* holds a graphic, a scale and a null string. hiteffect_param_id
 * is a plain integer, and nothing in this type resolves it. preload is an Int32 rather than a
 * bool.
 */
using System;

namespace Datapool.Staticdata
{
	public class Hiteffect
	{
		public Int32 ID { get; set; }
		public Int32 ae_ep_def_effect { get; set; }
		public Single ae_ep_def_fx_delay { get; set; }
		public Int32 ae_ep_def_id { get; set; }
		public Single ae_ep_def_motion_delay { get; set; }
		public String ae_ep_def_null { get; set; }
		public Int32 ae_ep_def_scale { get; set; }
		/// <summary>
		/// Camera-work slots 1 to 5 are ten separate scalar properties, five Single delays and five
		/// Int32 ids, not arrays, so the type fixes the slot count at five.
		/// </summary>
		public Single ae_pe_def_camera_work_delay1 { get; set; }
		public Single ae_pe_def_camera_work_delay2 { get; set; }
		public Single ae_pe_def_camera_work_delay3 { get; set; }
		public Single ae_pe_def_camera_work_delay4 { get; set; }
		public Single ae_pe_def_camera_work_delay5 { get; set; }
		public Int32 ae_pe_def_camera_work_id1 { get; set; }
		public Int32 ae_pe_def_camera_work_id2 { get; set; }
		public Int32 ae_pe_def_camera_work_id3 { get; set; }
		public Int32 ae_pe_def_camera_work_id4 { get; set; }
		public Int32 ae_pe_def_camera_work_id5 { get; set; }
		public Int32 ae_pe_def_effect { get; set; }
		public Single ae_pe_def_fx_delay { get; set; }
		public Int32 ae_pe_def_id { get; set; }
		public Single ae_pe_def_motion_delay { get; set; }
		public String ae_pe_def_null { get; set; }
		public Int32 ae_pe_def_point_camera { get; set; }
		public Single ae_pe_def_point_camera_end_span { get; set; }
		public Single ae_pe_def_point_camera_span { get; set; }
		public Single ae_pe_def_point_camera_start_span { get; set; }
		public Int32 ae_pe_def_scale { get; set; }
		public Int32 ge_graphic { get; set; }
		public String ge_null { get; set; }
		public Int32 ge_scale { get; set; }
		public Int32 hiteffect_param_id { get; set; }
		public String hitfx_name { get; set; }
		public Int32 preload { get; set; }
		public String prefab_name1 { get; set; }
		public String prefab_name2 { get; set; }
	}
}
