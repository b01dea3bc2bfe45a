/*
 * Declares the per-category reward entry types used by Areainfo's arrays of matching names, each a
 * row of item, num, per and type. The six shapes are identical but stay separate types, so an
 * entry of one category can't be placed in another category's array.
 */
namespace Datapool.Staticdata {
	public class  Areainfo_first_reward: SDX_rewards {
		public int item { get; set; }
		public int num { get; set; }
		public int per { get; set; }
		public int type { get; set; }
	}
	public class  Areainfo_luck_reward: SDX_rewards {
		public int item { get; set; }
		public int num { get; set; }
		public int per { get; set; }
		public int type { get; set; }
	}
	public class  Areainfo_luckb_reward: SDX_rewards {
		public int item { get; set; }
		public int num { get; set; }
		public int per { get; set; }
		public int type { get; set; }
	}
	public class  Areainfo_nc_reward: SDX_rewards {
		public int item { get; set; }
		public int num { get; set; }
		public int per { get; set; }
		public int type { get; set; }
	}
	public class  Areainfo_reward: SDX_rewards {
		public int item { get; set; }
		public int num { get; set; }
		public int per { get; set; }
		public int type { get; set; }
	}
	public class  Areainfo_sp_reward: SDX_rewards {
		public int item { get; set; }
		public int num { get; set; }
		public int per { get; set; }
		public int type { get; set; }
	}
}
