/*
 * Parameter row named by param_name, with four effect groups told apart by prefix. ep_blur_*,
 * pe_blur_* and pe_bg_light_* each hold an Int32 onoff plus Single amount, delay, span, start_span
 * and end_span. pe_colcomp_* holds Single r, g, b, brightness, contrast and gamma values, the same
 * delay and span timings, and an Int32 onoff. The onoff values are Int32 while every timing and
 * amount is Single.
 */
using System;

namespace Datapool.Staticdata
{
	public class Hiteffectparameter
	{
		public Int32 ID { get; set; }
		public Single ep_blur_amount { get; set; }
		public Single ep_blur_delay { get; set; }
		public Single ep_blur_end_span { get; set; }
		public Int32 ep_blur_onoff { get; set; }
		public Single ep_blur_span { get; set; }
		public Single ep_blur_start_span { get; set; }
		public String param_name { get; set; }
		public Single pe_bg_light_amount { get; set; }
		public Single pe_bg_light_delay { get; set; }
		public Single pe_bg_light_end_span { get; set; }
		public Int32 pe_bg_light_onoff { get; set; }
		public Single pe_bg_light_span { get; set; }
		public Single pe_bg_light_start_span { get; set; }
		public Single pe_blur_amount { get; set; }
		public Single pe_blur_delay { get; set; }
		public Single pe_blur_end_span { get; set; }
		public Int32 pe_blur_onoff { get; set; }
		public Single pe_blur_span { get; set; }
		public Single pe_blur_start_span { get; set; }
		public Single pe_colcomp_b { get; set; }
		public Single pe_colcomp_brightness { get; set; }
		public Single pe_colcomp_contrast { get; set; }
		public Single pe_colcomp_delay { get; set; }
		public Single pe_colcomp_end_span { get; set; }
		public Single pe_colcomp_g { get; set; }
		public Single pe_colcomp_gamma { get; set; }
		public Int32 pe_colcomp_onoff { get; set; }
		public Single pe_colcomp_r { get; set; }
		public Single pe_colcomp_span { get; set; }
		public Single pe_colcomp_start_span { get; set; }
		/// <summary>
		/// pe_colcomp_target is the only target property; the blur and light groups have none.
		/// </summary>
		public Int32 pe_colcomp_target { get; set; }
	}
}
