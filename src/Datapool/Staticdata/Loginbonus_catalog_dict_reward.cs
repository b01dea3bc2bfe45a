/*
 * Reward element of a login bonus catalog entry, with id, type and num integers.
 */
using System;

namespace Datapool.Staticdata
{
	public class Loginbonus_catalog_dict_reward
	{
		public Int32 id { get; set; }
		public Int32 num { get; set; }
		public Int32 type { get; set; }
	}
}
