/*
 * Decides whether maps, areas and quests are open or cleared by checking static unlock conditions
 * against player progress held in DATAPOOL.ROOT. IsUnlocked is the core check: it walks parallel
 * condition arrays and stops at the first unmet condition. CheckNewMap and IsQuestBadgeVisible
 * pass it the open_type, open_id and open_id2 arrays from map and quest records. CheckNewMap
 * compares unlocked non-event maps against the comma-separated view_map list. IsQuestBadgeVisible
 * looks for uncleared errands in unlocked quests, then falls back to errands opened in received
 * quests.
 */
using System.Collections.Generic;
using System.Linq;
using Codex.Quest;
using Datapool.Staticdata;

namespace Codex
{
public class UnlockConditionChecker
{
	/// <summary>
	/// Returns true when the player has at least as many stage entries as there are nonzero stage
	/// ids in the static area, and every entry has clr_num of at least 1. For example, stage_id
	/// {1,2,0} needs two or more entries, all cleared. Null input gives false.
	/// </summary>
	public static bool IsClearedArea(area_t area, Arealist areaSd)
	{
		if (area == null || areaSd == null)
		{
			return false;
		}
		IEnumerable<int> source = from id in areaSd.stage_id
			where id != 0
			select id;
		if (source.Count() > area.stage.Length)
		{
			return false;
		}
		if (area.stage.All((stage_t stage) => stage.clr_num >= 1))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// openType[i] picks the check for condition i, and openId and openId2 are read at the same
	/// index, so they must be at least as long as openType. Type 0 always passes, 1 needs a cleared
	/// quest, 2 a cleared stage in mapId, 3 a minimum rank, and 4 a cleared errand. Any other type
	/// leaves its slot false. An empty openType gives true.
	/// </summary>
	public static bool IsUnlocked(int mapId, int[] openType, int[] openId, int[] openId2)
	{
		bool[] unlocked = new bool[openType.Length];
		for (int i = 0; i < openType.Length; i++)
		{
			switch (openType[i])
			{
			case 0:
				unlocked[i] = true;
				break;
			case 1:
			{
				QuestClearedInfo questClearInfo = DATAPOOL.ROOT.questClearInfo;
				if (questClearInfo != null)
				{
					Questlist clearedQuest = questClearInfo.ClearQuestList().FirstOrDefault((Questlist x) => x.ID == openId[i]);
					unlocked[i] = clearedQuest != null;
				}
				else
				{
					unlocked[i] = false;
				}
				break;
			}
			case 2:
			{
				// With no map data the slot stays false, so the check at the end of the loop
				// returns false.
				if (DATAPOOL.ROOT.map == null)
				{
					break;
				}
				map_t map = DATAPOOL.ROOT.map.FirstOrDefault((map_t x) => x.map_id == mapId);
				if (map == null)
				{
					unlocked[i] = false;
					break;
				}
				// Each area holding the first stage overwrites the slot, so a later area can undo
				// an earlier match. The second stage is only consulted while the slot is still
				// false.
				foreach (area_t area in map.area)
				{
					stage_t stage = area.stage.Where((stage_t s) => s.id == openId[i]).FirstOrDefault();
					stage_t stage2 = area.stage.Where((stage_t s) => s.id == openId2[i]).FirstOrDefault();
					if (stage != null)
					{
						if (stage.clr_num > 0)
						{
							unlocked[i] = true;
						}
						else
						{
							unlocked[i] = false;
						}
					}
					if (stage2 != null && !unlocked[i])
					{
						if (stage2.clr_num > 0)
						{
							unlocked[i] = true;
						}
						else
						{
							unlocked[i] = false;
						}
					}
				}
				break;
			}
			case 3:
				// For example, openId 10 passes at rank 10 or higher.
				unlocked[i] = ((DATAPOOL.ROOT.userdata.rank >= openId[i]) ? true : false);
				break;
			case 4:
			{
				if (DATAPOOL.ROOT.questReceives != null)
				{
					Codex.Quest.QuestReceiveInfo[] receives = (from x in DATAPOOL.ROOT.questReceives.quests
						where x.ClearOtukaiList().Count() > 0
						select x).ToArray();
					foreach (Codex.Quest.QuestReceiveInfo questReceiveInfo in receives)
					{
						Codex.Quest.QuestOtukaiInfo questOtukaiInfo = questReceiveInfo.OtukaiList().FirstOrDefault((Codex.Quest.QuestOtukaiInfo x) => x.sdata.ID == openId[i]);
						Codex.Quest.QuestOtukaiInfo questOtukaiInfo2 = questReceiveInfo.OtukaiList().FirstOrDefault((Codex.Quest.QuestOtukaiInfo x) => x.sdata.ID == openId2[i]);
						if ((questOtukaiInfo != null && questOtukaiInfo.isClear) || (questOtukaiInfo2 != null && questOtukaiInfo2.isClear))
						{
							unlocked[i] = true;
							break;
						}
					}
				}
				// Falls back to the permanent clear list only when no received quest matched. This
				// fallback checks openId alone.
				if (unlocked[i] || DATAPOOL.ROOT.questClearInfo.isNull)
				{
					break;
				}
				Otukailist clearedOtukai = DATAPOOL.ROOT.questClearInfo.ClearOtukaiList().Where((Otukailist x) => x != null).FirstOrDefault((Otukailist x) => x.ID == openId[i]);
				unlocked[i] = clearedOtukai != null;
				break;
			}
			}
			// Returning on the first failure makes the conditions a logical AND.
			if (!unlocked[i])
			{
				return false;
			}
		}
		return unlocked.All((bool x) => x);
	}

	public static bool CheckNewMap()
	{
		// Gathers the distinct map ids of non-event areas and resolves each one to its Maplist
		// record.
		Maplist[] maps = (from mapId in DATAPOOL.ROOT.Arealist.Select((KeyValuePair<string, Arealist> x) => x.Value).Where((Arealist value) => value.is_event == 0).Select((Arealist value) => value.map_id)
			.Distinct()
			select DatapoolFinderEx.findById(DATAPOOL.ROOT.Maplist, mapId)).ToArray();
		int[] unlockedMapIds = (from map in maps.Where((Maplist map) => IsUnlocked(map.ID, map.open_type, map.open_id, map.open_id2))
			select map.ID).ToArray();
		if (DATAPOOL.ROOT.userdata.view_map == null)
		{
			// The default is written back to user data, so map 101 counts as seen.
			DATAPOOL.ROOT.userdata.view_map = "101";
		}
		string[] PlayedIds = DATAPOOL.ROOT.userdata.view_map.Split(',');
		// For example, view_map "101,102" with unlocked maps {101,103} gives true, because 103 has
		// not been viewed.
		return (from mapId in unlockedMapIds
			where !PlayedIds.Contains(mapId.ToString())
			select mapId).ToArray().Count() != 0;
	}

	/// <summary>
	/// isMine selects quests on mapId, or quests on every other map. Unlock checks are still made
	/// against mapId. Returns false before anything else if no errand has been cleared yet.
	/// </summary>
	public static bool IsQuestBadgeVisible(int mapId, bool isMine)
	{
		bool result = false;
		IEnumerable<int> clearOtukaiList = (from X in DATAPOOL.ROOT.questClearInfo.ClearOtukaiList()
			where X != null
			select X).Select((Otukailist q) => q.ID);
		if (clearOtukaiList.NullOrEmpty())
		{
			return false;
		}
		IEnumerable<Questlist> quests = (from x in DATAPOOL.ROOT.Questlist.Values
			where x.visible == 1 && x.is_route == 0
			select x).Where(delegate(Questlist q)
		{
			// tm_id 0 means no time window. Otherwise CheckEvent returning -1 excludes the quest.
			if (q.tm_id == 0)
			{
				return true;
			}
			int eventState = TimeUtils.CheckEvent(q.TimemanageMent());
			return eventState != -1;
		}).Where((Questlist x) => isMine ? (x.map_id == mapId) : (x.map_id != mapId));
		if (quests.NullOrEmpty())
		{
			return false;
		}
		List<Questlist> unlockedQuests = (from x in quests
			where IsUnlocked(mapId, x.open_type, x.open_id, x.open_id2)
			select x).ToList();
		if (unlockedQuests.NullOrEmpty())
		{
			return false;
		}
		// Expands each unlocked quest's otukai_id list into static errand records. It keeps those
		// with is_save 1 that are not in the clear list. Any errand left shows the badge.
		Otukailist[] unclearedOtukai = (from otukai in unlockedQuests.SelectMany((Questlist q) => (from qId in q.otukai_id
				select DATAPOOL.ROOT.questClearInfo.SD_OtukaiList().FirstOrDefault((Otukailist x) => x.ID == qId)).ToList()).Where((Otukailist otukai) => otukai != null)
			where otukai.is_save == 1
			where !clearOtukaiList.Contains(otukai.ID)
			select otukai).ToArray();
		if (!unclearedOtukai.NullOrEmpty())
		{
			return true;
		}
		if (DATAPOOL.ROOT.questReceives != null)
		{
			// Takes the last open errand of each received quest. The badge shows if one of them is
			// uncleared and on the selected side of mapId.
			Codex.Quest.QuestOtukaiInfo[] openOtukai = (from x in DATAPOOL.ROOT.questReceives.quests
				where x.OpenOtukaiList().Count() > 0
				select x).Select((Codex.Quest.QuestReceiveInfo x) => x.OpenOtukaiList().LastOrDefault()).ToArray();
			foreach (Codex.Quest.QuestOtukaiInfo questOtukaiInfo in openOtukai)
			{
				bool isTargetMap = isMine ? (questOtukaiInfo.sdata.map_id == mapId) : (questOtukaiInfo.sdata.map_id != mapId);
				if (!questOtukaiInfo.isClear && isTargetMap)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Applies the same time-window rule as the quest filter above, looking up the Timemanagement
	/// record by tm_id.
	/// </summary>
	public static bool IsActiveQuest(Questlist sdArea)
	{
		int tmId = sdArea.tm_id;
		int eventState = 0;
		if (tmId == 0)
		{
			return true;
		}
		Timemanagement sd = DatapoolFinderEx.findById(DATAPOOL.ROOT.Timemanagement, tmId);
		eventState = TimeUtils.CheckEvent(sd);
		if (eventState != -1)
		{
			return true;
		}
		return false;
	}
}
}
