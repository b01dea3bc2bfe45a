/*
 * Keeps the received quests as QuestReceiveInfo entries built from quest_receive_t records and
 * updates that list in place. Change uses Remove and Add to replace entries by ID and reports each
 * replaced pair, while the three list methods filter the current list by quest category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Codex.Quest
{
    public class QuestReceives
    {
        public List<QuestReceiveInfo> quests{ get; private set; }

        public QuestReceives(quest_receive_t[] receives)
        {
            quests = receives.Select(quest => new QuestReceiveInfo(quest)).ToList();
        }


        public void Remove(int[] remove_items)
        {
            if (null == remove_items) return;
            // Every entry whose ID appears in remove_items is dropped, including duplicates.
            quests.RemoveAll(t => remove_items.Contains(t.ID));
        }


        public void Add(quest_receive_t[] add_items)
        {
            quests.AddRange(add_items.Select(item => new QuestReceiveInfo(item)));
        }


        public IEnumerable<QuestChangeInfo> Change(quest_receive_t[] change_items)
        {
            if (null == change_items) return new QuestChangeInfo[] { };

            // Taken before the replacement, so the old entries survive as the before side.
            var changeList = quests.Where(q => change_items.Select(c => c.quest_id).Contains(q.ID)).ToList();
            var changedList = change_items.QuestReceiveList(); 

            Remove(change_items.Select(item => item.quest_id).ToArray());
            Add(change_items);

            // Re-sorted by ID because Add appended the new entries at the end.
            quests = quests.OrderBy(quest => quest.ID).ToList();

            // Keys come from the longer list, or from changedList on a tie; e.g. one old entry and
            // two new ones give two keys, and the key absent from changeList gets a default
            // before.
            var keyList = changeList.Count() > changedList.Count() ? changeList.Select(q => q.ID) : changedList.Select(q => q.ID);

            return keyList.Select(key => new QuestChangeInfo
            {
                before = changeList.FirstOrDefault(q => q.ID == key),
                after = changedList.FirstOrDefault(q => q.ID == key)
            });
        }

        /// <summary>
        /// Recommended quests come first, then larger startstamp values.
        /// </summary>
        public IEnumerable<QuestReceiveInfo> MainQuestList() { return quests.Where(q => q.Quest.IsMainQuest()).OrderByDescending(x => x.Quest.is_recommend).ThenByDescending(q =>q.startstamp); }
        public IEnumerable<QuestReceiveInfo> SubQuestList() { return quests.Where(q => q.Quest.IsSubQuest()).OrderByDescending(x => x.Quest.is_recommend).ThenByDescending(q => q.startstamp); }
        public IEnumerable<QuestReceiveInfo> EventQuestList() { return quests.Where(q => q.Quest.IsEventQuest()).OrderByDescending(x => x.Quest.is_recommend).ThenByDescending(q => q.startstamp); }
    }
}
