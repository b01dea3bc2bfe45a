using System.Collections.Generic;

namespace jalraren.battle.v20150427
{
	/// <summary>
	/// The part of a saved battle that never changes: the scenario it was started from
	/// (BattleCorePP.export_static / import_static).
	/// </summary>
	public class ResumedataStatic
	{
		public battlesysteminit_t preset { get; set; }
		public int stage_id { get; set; }
		public string room_id { get; set; }
	}

	/// <summary>
	/// The part of a saved battle that changes as it runs: both teams, the game state, the items
	/// each member holds and the team chains, [player, enemy] (BattleCorePP.export_modified).
	/// </summary>
	public class ResumedataTransition
	{
		public int stage_id { get; set; }
		public string room_id { get; set; }
		public PlayerGuardian[] player { get; set; }
		public EnemyGuardian[] enemy { get; set; }
		public ROOT gamedata { get; set; }
		public KeyValuePair<string, ROOT.UU_takeItems>[] takeitems { get; set; }
		public int[][] chain { get; set; }
	}

	/// <summary>
	/// An enemy's next planned action: the ability, its target and the enemy's own position.
	/// </summary>
	public class angryindicateinfo
	{
		public int ability_id { get; set; }
		public int to { get; set; }
		public int from { get; set; }
	}
}
