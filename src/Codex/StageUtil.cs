using System.Collections.Generic;
using System.Linq;
using Codex.Quest;
using Datapool.Staticdata;

namespace Codex
{
    /// <summary>
    /// Questions about a stage (or an area's stages) asked by the map, the event list and the
    /// battle: its continue rule, the player's record of it, its boss and the quests aimed at it.
    /// </summary>
    public static class StageUtil
    {
        /// <summary>Otukai clear type of a subjugation errand (defeat enemies in a region).</summary>
        const int CLEAR_TYPE_SUBJUGATION = 4;

        /// <summary>Otukai clear type of an errand cleared on listed stages.</summary>
        const int CLEAR_TYPE_STAGE = 1;

        /// <summary>Areawave entry type of a boss wave.</summary>
        const int WAVE_TYPE_BOSS = 3;

        /// <summary>
        /// True when the stage carries the no-continue rule (not_continue is 1): losing there
        /// retires the battle instead of offering a continue, and the stage shows the
        /// no-continue mark.
        /// </summary>
        public static bool NotContinue(Stagelist stage)
        {
            return stage != null && stage.not_continue == 1;
        }

        /// <summary>True when any stage of the area carries the no-continue rule.</summary>
        public static bool NotContinue(Arealist area)
        {
            return GetStageSDList(area).Any(NotContinue);
        }

        /// <summary>The area's stages in list order; empty slots (id 0) and unknown ids are skipped.</summary>
        public static IEnumerable<Stagelist> GetStageSDList(Arealist area)
        {
            if (area == null || area.stage_id == null)
                return Enumerable.Empty<Stagelist>();
            return area.stage_id
                .Where(id => id > 0)
                .Select(id => DATAPOOL.ROOT.Stagelist.findById(id))
                .Where(stage => stage != null)
                .ToArray();
        }

        /// <summary>The player's record of the stage (tries, clears, speed clears), or null if never played.</summary>
        public static stage_t GetStage_t(Stagelist stage)
        {
            if (stage == null || DATAPOOL.ROOT.map == null)
                return null;
            var map = DATAPOOL.ROOT.map.FirstOrDefault(m => m.map_id == stage.map_id);
            if (map == null || map.area == null)
                return null;
            var area = map.area.FirstOrDefault(a => a.id == stage.area_id);
            if (area == null || area.stage == null)
                return null;
            return area.stage.FirstOrDefault(s => s.id == stage.ID);
        }

        /// <summary>True when one of the stage's waves is a boss wave.</summary>
        public static bool IsBossStage(Stagelist stage)
        {
            if (stage == null)
                return false;
            var waves = DATAPOOL.ROOT.Areawave.findById(stage.ID);
            return waves != null && waves.wv != null && waves.wv.Any(w => w.t == WAVE_TYPE_BOSS);
        }

        /// <summary>
        /// The first uncleared subjugation errand of the list whose region is this stage or its
        /// area, or null.
        /// </summary>
        public static QuestOtukaiInfo SubjugationQuestCheck(Stagelist stage, IEnumerable<QuestOtukaiInfo> list)
        {
            if (stage == null || list == null)
                return null;
            return list.FirstOrDefault(otukai => otukai != null
                && otukai.sdata != null
                && otukai.sdata.clear_type == CLEAR_TYPE_SUBJUGATION
                && !otukai.isClear
                && (otukai.isRegionStage(stage.ID) || otukai.isRegionArea(stage.area_id)));
        }

        /// <summary>
        /// The type of the quest to mark the stage with (1 main, 2 sub, 3 limited; the lowest wins
        /// when several apply), or 0 when no received, running quest has an uncleared errand on
        /// it: an errand to clear this stage, or the latest subjugation errand of a quest aimed at
        /// the stage's region.
        /// </summary>
        public static int QuestIconCheck(Stagelist stage)
        {
            if (stage == null || DATAPOOL.ROOT.questReceives == null || DATAPOOL.ROOT.questReceives.quests == null)
                return 0;
            var quests = DATAPOOL.ROOT.questReceives.quests.Where(q => !q.IsLimitOver()).ToArray();

            int questType = 0;
            foreach (var quest in quests)
            {
                bool onStage = quest.OpenOtukaiList().Any(otukai => otukai.sdata != null
                    && otukai.sdata.clear_type == CLEAR_TYPE_STAGE
                    && !otukai.isClear
                    && otukai.sdata.clear_id != null
                    && otukai.sdata.clear_id.Contains(stage.ID));
                if (onStage && quest.Quest != null)
                    questType = StrongerQuestType(questType, quest.Quest.type);
            }

            var subjugations = quests
                .Select(q => q.OpenOtukaiList().LastOrDefault())
                .Where(otukai => otukai != null && otukai.sdata != null && otukai.sdata.clear_type == CLEAR_TYPE_SUBJUGATION)
                .ToArray();
            var target = SubjugationQuestCheck(stage, subjugations);
            if (target != null)
            {
                var quest = quests.FirstOrDefault(q => q.ID == target.sdata.quest_id);
                if (quest != null && quest.Quest != null)
                    questType = StrongerQuestType(questType, quest.Quest.type);
            }
            return questType;
        }

        static int StrongerQuestType(int current, int candidate)
        {
            if (current == 0)
                return candidate;
            if (candidate == 0)
                return current;
            return System.Math.Min(current, candidate);
        }
    }
}
