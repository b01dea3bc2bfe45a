/*
 * Extension helpers over Questlist, Otukailist and reward records from the static data: type and
 * flag tests, lookups through DATAPOOL.ROOT tables, reward conversion to CodexRewardData, and
 * quest icon sprite names. Several Otukailist helpers go back to the parent quest by quest_id.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Datapool.Staticdata;
using System;
using UniRx;
using Codex.Quest;
using UnityEngine;

namespace Codex
{
    public static class QuestExtensions
    {
        /// <summary>
        /// Otukailist.clear_type values read by name: QUEST is a quest's closing story errand (6,
        /// as OtukaiClearConditionType.QUEST_CLEAR); OWNER_ALIVE and BOSS_BATTLE_COUNT show no
        /// progress counter and take the codes after COUNT (7).
        /// </summary>
        public enum CLEAR_TYPE
        {
            QUEST = 6,
            OWNER_ALIVE = 8,
            BOSS_BATTLE_COUNT = 9,
        }

        /// <summary>
        /// Quest type codes: 1 main, 2 sub, 3 event; GetQuestIconSpriteName names 3 "limited".
        /// </summary>
        public static bool IsEventQuest(this Questlist self)
        {
            return self.type == 3;
        }

        public static bool IsMainQuest(this Questlist self)
        {
            return self.type == 1;
        }

        public static bool IsSubQuest(this Questlist self)
        {
            return self.type == 2;
        }

        public static CONSTPARAM.ENUM_quest QuestType(this Questlist self)
        {
            // Plain cast with no range check, so an unknown code becomes an unnamed enum value.
            return (CONSTPARAM.ENUM_quest)self.type;
        }

        public static Otukailist[] OtukaiList(this Questlist self)
        {
            // Zero IDs are skipped as empty slots and each other ID is looked up; results are kept
            // as returned, which is why QuestClearCell filters nulls.
            return self.otukai_id.Where(x => x != 0)
                .Select(otukai => DATAPOOL.ROOT.Otukailist.findById(otukai))
                .ToArray();
        }

        public static bool IsOsusume(this Questlist self)
        {
            return self.is_recommend == 1;
        }

        public static IObservable<Sprite> FaceSprite(this Questlist self)
        {
            return AssetLoader.loadSprite(self.face_icon);
        }

        public static string QuestNubmer(this Questlist self)
        {
            // Pads to at least three digits: q_num 7 gives "No.007", 1234 gives "No.1234".
            return "No." + self.q_num.ToString("000");
        }

        public static IEnumerable<CodexRewardData> FirstRewardList(this Questlist self)
        {
            var list = new List<CodexRewardData>();
            for (int i = 0; i < self.first_reward.Length; i++)
            {
                // A type below 1 marks an empty slot: slots of type 2, 0 and 5 yield two rewards.
                if (self.first_reward[i].type < 1) { continue; }
                list.Add(new CodexRewardData(self.first_reward[i].id, self.first_reward[i].type, self.first_reward[i].value));
            }
            return list;
        }

        public static IEnumerable<CodexRewardData> SecondRewardList(this Questlist self)
        {
            var list = new List<CodexRewardData>();
            for (int i = 0; i < self.second_reward.Length; i++)
            {
                // Same rule as FirstRewardList, applied to second_reward.
                if (self.second_reward[i].type < 1) { continue; }
                list.Add(new CodexRewardData(self.second_reward[i].id, self.second_reward[i].type, self.second_reward[i].value));
            }
            return list;
        }

        public static bool IsProgressOtukai(this Otukailist self)
        {
            // True only for clear_type 3, 4, 5 and 7.
            return self.clear_type == 3 || self.clear_type == 4 || self.clear_type == 5 || self.clear_type == 7;
        }

        public static Timemanagement TimemanageMent(this Questlist self)
        {
            // A zero tm_id returns null without touching the table, so callers must handle null.
            if (self.tm_id == 0)
            {
                return null;
            }
            return DATAPOOL.ROOT.Timemanagement.findById(self.tm_id);
        }

        public static IEnumerable<QuestReceiveInfo> QuestReceiveList(this quest_receive_t[] self)
        {
            return self.Select(q => new QuestReceiveInfo(q));
        }

        public static bool IsRepeat(this Questlist self)
        {
            return self.is_repeat == 1;
        }

        public static IEnumerable<CodexRewardData> ToRewardData(this IEnumerable<reward_t> self)
        {
            // Lazy projection that carries num into the value slot; it is re-evaluated on each
            // enumeration.
            return self
                .Select(r => new CodexRewardData(r.id, r.type, r.num));
        }

        public static bool IsRepeat(this Otukailist self)
        {
            // Reads the repeat flag of the parent quest, not a flag of the Otukailist itself.
            var quest = DATAPOOL.ROOT.Questlist.findById(self.quest_id);
            return quest.is_repeat == 1;
        }

        public static QuestIconType ProgressType(this Otukailist self)
        {
            // Checks run in order: the quest's first non-zero otukai gives Start even when
            // quest_clear is 1; any other with quest_clear 1 gives Complete; the rest give
            // InProgress.
            var quest = DATAPOOL.ROOT.Questlist.findById(self.quest_id);
            var otukaiIDs = quest.OtukaiList().Select(x => x.ID).ToArray();
            if (otukaiIDs.FirstOrDefault() == self.ID)
            {
                return QuestIconType.Start;
            }

            if (self.quest_clear == 1)
            {
                return QuestIconType.Complete;
            }

            return QuestIconType.InProgress;
        }

        /// <summary>
        /// Joins an icon prefix and a type suffix: InProgress on a type 2 quest gives "quest1_sub".
        /// An unmatched icon or type adds nothing, so Complete on type 4 gives just
        /// "quest_complete1_".
        /// </summary>
        public static string GetQuestIconSpriteName(this Questlist self, QuestIconType iconType) {
            var spriteName = String.Empty;

            switch (iconType)
            {
                case QuestIconType.Start:
                    spriteName += "quest_order1_";
                    break;
                case QuestIconType.InProgress:
                    spriteName += "quest1_";
                    break;
                case QuestIconType.Complete:
                    spriteName += "quest_complete1_";
                    break;
            }

            switch (self.type)
            {
                case 1:
                    spriteName += "main";
                    break;
                case 2:
                    spriteName += "sub";
                    break;
                case 3:
                    spriteName += "limited";
                    break;
            }

            return spriteName;
        }
    }
}
