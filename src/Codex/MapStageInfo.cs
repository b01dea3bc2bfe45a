using System.Linq;
using Codex.Operation;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// A stage tile's stage: its static row and the player's record of it (the stage_t in
	/// DATAPOOL.ROOT.map for the stage's map and area), read when asked so it follows progress.
	/// </summary>
	public class MapStageInfo
	{
		public readonly Stagelist sd;

		public MapStageInfo(Stagelist sd)
		{
			this.sd = sd;
		}

		public int id { get { return sd.ID; } }

		public string name { get { return CodexFlags.IS_LANGUAGE_JP ? sd.name : sd.name_eng; } }

		public int useStamina { get { return sd.use_stamina; } }

		public int RecommendLevel { get { return sd.recommend_lv; } }

		public bool isClear
		{
			get
			{
				stage_t record = Record();
				return record != null && record.clr_num > 0;
			}
		}

		/// <summary>Never tried yet.</summary>
		public bool isNew
		{
			get
			{
				stage_t record = Record();
				return record == null || record.try_num == 0;
			}
		}

		/// <summary>How often the stage was cleared within its speed-clear turns.</summary>
		public int SpeedClearNum
		{
			get
			{
				stage_t record = Record();
				return record != null ? record.speed_num : 0;
			}
		}

		private stage_t Record()
		{
			if (DATAPOOL.ROOT.map == null)
			{
				return null;
			}
			return DATAPOOL.ROOT.map
				.Where(map => map.map_id == sd.map_id && map.area != null)
				.SelectMany(map => map.area)
				.Where(area => area.id == sd.area_id && area.stage != null)
				.SelectMany(area => area.stage)
				.FirstOrDefault(stage => stage.id == sd.ID);
		}
	}
}
