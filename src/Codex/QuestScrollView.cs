/*
 * Three scroll views share one start-up pattern: before running the base CustomScrollView
 * start-up, each reads its own quest category from the received quest data and stores a value in
 * its own PlayerPrefsData field. An empty category leaves the stored value unchanged.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Codex {
    public class EventQuestScrollView : CustomScrollView {
        protected override IEnumerator Start () {
            var questList = DATAPOOL.ROOT.questReceives.EventQuestList();
            // The stored value is the latest startstamp plus one, so quests with stamps 100 and
            // 250 store 251.
            if (questList.Count() > 0) { PlayerPrefsData.EventQuestOpenTime = questList.Max(q => q.startstamp) + 1; }
            yield return StartCoroutine(base.Start());
        }
    }

    public class MainQuestScrollView : CustomScrollView {
        protected override IEnumerator Start () {
            var questList = DATAPOOL.ROOT.questReceives.MainQuestList();
            if (questList.Count() > 0) { PlayerPrefsData.MainQuestOpenTime = questList.Max(q => q.startstamp) + 1; }
            yield return StartCoroutine(base.Start());
        }        
    }
    

    public class SideQuestScrollView : CustomScrollView {
        protected override IEnumerator Start () {
            var questList = DATAPOOL.ROOT.questReceives.SubQuestList();
            if (questList.Count() > 0) { PlayerPrefsData.SideQuestOpenTime = questList.Max(q => q.startstamp) + 1; }
            yield return StartCoroutine(base.Start());
        }        
    }
}
