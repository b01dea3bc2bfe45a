/*
 * Wraps one accepted quest record and exposes its static Questlist data, its otukai entries as
 * QuestOtukaiInfo, formatted dates, time-limit and new-ness checks, and the reward list to show.
 * The static data and the otukai array are looked up on first use and cached per instance.
 */
using System.Collections.Generic;
using System.Linq;
using CodexDataPath;
using Datapool.Staticdata;
using CodexData;

namespace Codex.Quest
{
    ///<summary>受注中のクエストの1つのクエストに関する情報</summary>
    public class QuestReceiveInfo
    {
        public QuestReceiveInfo(quest_receive_t q)
        {
            quest = q;
        }

        public quest_receive_t quest { private get; set;}
        public int ID
        {
            get{
                return quest.quest_id;
            }
        }

        private Questlist cacheQuest;
        public Questlist Quest { get { return cacheQuest ?? (cacheQuest = DATAPOOL.ROOT.Questlist.findById(quest.quest_id)); } }

        private QuestOtukaiInfo[] cacheOtukaiList;
        /// <summary>
        /// Built once; the filtered lists below are new arrays on each call but share these
        /// QuestOtukaiInfo objects and their cached static data.
        /// </summary>
        public QuestOtukaiInfo[] OtukaiList()
        {
            return cacheOtukaiList ?? (cacheOtukaiList = quest.otukai.Select(otukai => new QuestOtukaiInfo(otukai)).ToArray());
        }
        public QuestOtukaiInfo[] ClearOtukaiList()
        {
            return OtukaiList().Where(otukai => otukai.isClear).ToArray();
        }
        public QuestOtukaiInfo[] OpenOtukaiList()
        {
            return OtukaiList().Where(otukai => otukai.isOpen).ToArray();
        }
        public int startstamp
        {
            get
            {
                return quest.start_stamp;
            }
        }

        public string StartStamp
        {
            get
            {
                // The yyyy-M-d format has no zero padding on the month or day.
                return TimeUtils.Unix2DateTime(quest.start_stamp).ToString("yyyy-M-d");
            }
        }
        public string ClearStamp
        {
            get
            {
                return TimeUtils.Unix2DateTime(quest.clear_stamp).ToString("yyyy-M-d");
            }
        }
        public string LimitStamp
        {
            get
            {
                return TimeUtils.Unix2DateTime(quest.limit_stamp).ToString("yyyy-M-d");
            }
        }


        public bool IsLimitOver()
        {
            var time = Quest.TimemanageMent();
            // No time manager, or one with ID 0, means there is no limit; otherwise the quest is
            // over only when CheckEvent returns -1.
            if(time == null || time.ID == 0){return false;}

            var check = TimeUtils.CheckEvent(time);
            return check != -1 ? false : true;
        }

        public bool isNew
        {
            get
            {
                // saveTime starts at 0 and takes the stored open time of the quest's category; if
                // several category checks are true, the last one wins. A quest is new when it
                // started after that time, so with saveTime 0 any positive start_stamp counts as
                // new.
                var saveTime = 0;
                if (Quest.IsEventQuest())
                {
                    saveTime = PlayerPrefsData.EventQuestOpenTime;
                }

                if (Quest.IsMainQuest())
                {
                    saveTime = PlayerPrefsData.MainQuestOpenTime;
                }

                if (Quest.IsSubQuest())
                {
                    saveTime = PlayerPrefsData.SideQuestOpenTime;
                }

                CodexUtil.DLogFmt("quest_start_stamp = {0}, saveTime = {1}, isNew = {2}", quest.start_stamp, saveTime, quest.start_stamp > saveTime);
                return quest.start_stamp > saveTime;
            }
        }

        /// <summary>
        /// クリア・未クリア済みに応じた報酬一覧を返す。
        /// 未クリア報酬と既クリア報酬のまとめ方が違うため、それを行う。
        /// </summary>
        /// <returns>報酬一覧</returns>
        public IEnumerable<CodexRewardData> QuestRewardList()
        {
            // A quest ID found among the cleared quests selects the second reward list; otherwise
            // the first list is used.
            var isClear = DATAPOOL.ROOT.questClearInfo.ClearQuestList().Any(q => { return q.ID == quest.quest_id; });
            return isClear ? Quest.SecondRewardList() : Quest.FirstRewardList();
        }


        /// <summary>
        /// Null when no otukai is open.
        /// </summary>
        public QuestOtukaiInfo OpenLastOtukai
        {
            get { return OpenOtukaiList().LastOrDefault(); }
        }
    }
}
