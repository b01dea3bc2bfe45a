/*
 * Login bonus catalog entry for a days count, with message and its _eng variant, tips text, and an
 * array of Loginbonus_catalog_dict_reward rows.
 */
using System;

namespace Datapool.Staticdata
{
	public class Loginbonus_catalog_dict
	{
		public Int32 ID { get; set; }
		public Int32 days { get; set; }
		public String message { get; set; }
		public String message_eng { get; set; }
		public Loginbonus_catalog_dict_reward[] reward { get; set; }
		public String tips { get; set; }
	}
}
