/*
 * Named effect definition with background, sound and description settings, plus a list of nested
 * Effect entries, each giving an effect id, graphic, null name, scale and camera id.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvokeEffect
{
	public class Effect
	{
		public int effect_id { get; set; }

		public int effect_graphic { get; set; }

		public string effect_null { get; set; }

		public int effect_scale { get; set; }

		public int camera_id { get; set; }
	}

	public int ID { get; set; }

	public string name { get; set; }

	public int bg_color_id { get; set; }

	public int bg_dark_change { get; set; }

	public int se_id { get; set; }

	public string se_name { get; set; }

	public string description { get; set; }

	/// <summary>
	/// Starts as an empty list rather than null, so entries can be added or iterated right after
	/// construction; as a public field it can still be replaced.
	/// </summary>
	public List<Effect> effect = new List<Effect>();
}
