/*
 * Guardian home row with an ID, a banner string, and the home name in guardian_home and
 * guardian_home_eng forms.
 */
using System;

namespace Datapool.Staticdata
{
	public class Guardianhome
	{
		public Int32 ID { get; set; }
		public String g_home_banner { get; set; }
		public String guardian_home { get; set; }
		public String guardian_home_eng { get; set; }
	}
}
