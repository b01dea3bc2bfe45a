/*
 * Wraps one otukai_t record and lazily looks up its static Otukailist entry to answer questions
 * about open and clear state, region match and item counts.
 */
using Datapool.Staticdata;

namespace Codex.Quest
{
    ///<summary>お使いの情報まとめ</summary>
    public class QuestOtukaiInfo
    {
        public QuestOtukaiInfo(otukai_t p)
        {
            prev = otukai;
            otukai = p;
        }
        public otukai_t prev { get; private set; }
        public otukai_t otukai { private get; set; }
        private Otukailist cacheOtukai;
        public Otukailist sdata
        {
            // The lookup runs on first access and is cached, so later reads reuse it.
            get { return cacheOtukai ?? (cacheOtukai = DATAPOOL.ROOT.Otukailist.findById(otukai.id)); }
        }
        public bool isOpen { get{ return otukai.is_open == 1;}}
        public bool isClear{ get { return otukai.is_clear == 1; } }
        /// <summary>
        /// Matches either progress region ID; for COUNT-type clear conditions it also accepts the
        /// first two clear_id entries. For example, with prog_region_id 5 and clear_id {7, 9},
        /// stage 9 matches only under COUNT.
        /// </summary>
        public bool isRegionStage(int stageId)
        {
            var result = sdata.prog_region_id == stageId || sdata.prog_region_id2 == stageId;
            if (!result)
            {
                if (sdata.clear_type == (int) OtukaiClearConditionType.COUNT)
                {
                    result = sdata.clear_id[0] == stageId || sdata.clear_id[1] == stageId;
                }
            }

            return result;
        }
        /// <summary>
        /// Unlike isRegionStage, only the two progress region IDs are checked here.
        /// </summary>
        public bool isRegionArea(int areaId)
        {
            return sdata.prog_region_id == areaId || sdata.prog_region_id2 == areaId;
        }

        public int PrevItemNum()
        {
            // Without a previous record the count is treated as 0.
            if(prev == null){return 0;}
            return prev.cnt;
        } 

        public int itemNum { get{ return otukai.cnt; }}
        public string itemNumStr { get{ return otukai.cnt.ToString(); }}
        public string itemNumMax { get{ return sdata.prog_goal.ToString();} }
    }
}
