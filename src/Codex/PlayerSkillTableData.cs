/*
 * Row data for one skill series, built from a group of static steps keyed by series ID. Each step
 * is paired with the player's record for that series into a `PlayerSkillStep`.
 */
using System.Collections.Generic;
using System.Linq;

namespace Codex
{
	using Datapool.Staticdata;

	public class PlayerSkillTableData

	{
		public int series;

		public string name;

		//pstd.step既取得step player.step < pstd.step 未解放step
		public List<PlayerSkillStep> stepData = new List<PlayerSkillStep>();

		public PlayerSkillTableData (IGrouping<int, Playerskill> seriesSkill)
		{
			// The player's records are filtered to this series once. Every step in the group then
			// gets that same record, and each `PlayerSkillStep` compares it with its own step
			// number.
			var playerStepList = DATAPOOL.ROOT.playerskill.step.Where (s => s.sid == seriesSkill.Key).ToArray ();
			
			foreach (var s in seriesSkill)
			{
				var ss = s;
				var player = playerStepList.FirstOrDefault (p => p.sid == ss.series_id);
				this.stepData.Add (new PlayerSkillStep (player, ss));
			}
			this.series = seriesSkill.Key;
			// The row name is taken from the group's first static entry.
			this.name = seriesSkill.First ().name;

		}

	}
	
	
}
