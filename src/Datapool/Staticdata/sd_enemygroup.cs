/*
 * Declares one drop entry type for each of Enemygroup's by0 to by3 arrays, each holding itemid,
 * num, rate and type. The shapes match, but separate types keep each array's entries apart.
 */
namespace Datapool.Staticdata {
	public class  Enemygroup_by0: SDX_enemydrops {
		public int itemid { get; set; }
		public int num { get; set; }
		public int rate { get; set; }
		public int type { get; set; }
	}
	public class  Enemygroup_by1: SDX_enemydrops {
		public int itemid { get; set; }
		public int num { get; set; }
		public int rate { get; set; }
		public int type { get; set; }
	}
	public class  Enemygroup_by2: SDX_enemydrops {
		public int itemid { get; set; }
		public int num { get; set; }
		public int rate { get; set; }
		public int type { get; set; }
	}
	public class  Enemygroup_by3: SDX_enemydrops {
		public int itemid { get; set; }
		public int num { get; set; }
		public int rate { get; set; }
		public int type { get; set; }
	}
}
