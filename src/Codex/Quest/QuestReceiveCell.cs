/*
 * Fills one accepted-quest row with its number, title, new or recommended mark, progress badge,
 * time limit and one view per open otukai. SetCell stores the QuestReceiveInfo, and the detail
 * button's stream emits that stored object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using CodexDataPath;
using Datapool.Staticdata;

namespace Codex.Quest
{
    public class QuestReceiveCell : CustomCellView<QuestReceiveInfo>
    {
        [SerializeField]
        Image newMarkImage;
        [SerializeField]
        Text questNumberText;
        [SerializeField]
        Text questTitleText;
        [SerializeField]
        Button questDetailButton;
        [SerializeField]
        Image questClearImage;
        [SerializeField]
        Text questLimitText;
        [SerializeField]
        Transform Under;
        [SerializeField]
        GameObject resOtukaiView;

        QuestReceiveInfo info;

        protected override IEnumerator SetCell(QuestReceiveInfo reward)
        {
            info = reward;
            questNumberText.text = info.Quest.QuestNubmer();
            questTitleText.text = info.Quest.name;
            if (info.isNew)
            {
                newMarkImage.sprite = SpriteLoader.loadSprite("q_label_new");
                yield return null;
                newMarkImage.enabled = true;
            }
            else
            {
                // A quest that is not new reuses the same image as a recommended mark; if the
                // quest is not recommended either, the image stays hidden.
                newMarkImage.enabled = info.Quest.IsOsusume();
            }
            newMarkImage.SetNativeSize();

            var underEnabled = false;

            // The badge shows while the last otukai is open but not yet cleared, and that same
            // state makes the Under area visible.
            var lastOtukai = info.OtukaiList().LastOrDefault();
            questClearImage.enabled = lastOtukai.isOpen && !lastOtukai.isClear;
            var isClearNEnabled = lastOtukai.isOpen && !lastOtukai.isClear;
            questClearImage.enabled = isClearNEnabled;
            underEnabled = isClearNEnabled;
            
            
            var time = info.Quest.TimemanageMent();
            // A missing or unlimited time limit hides the limit text's parent; any real limit
            // shows the end time and turns Under on.
            if (time == null || time.CheckUnlimitedTime())
            {
                questLimitText.gameObject.Parent().SetActive(false);
            }
            else
            {
                questLimitText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_AREA_A_13, time.GetEndTimeString());
                underEnabled = true;
            }

            Under.gameObject.SetActive(underEnabled);

            CreateOtukaiViews();
        }

        private void CreateOtukaiViews()
        {
            // Removes views left by an earlier SetCell on this cell, so the rows are not
            // duplicated.
            foreach (Transform child in this.transform)
            {
                if (child.GetComponent<QuestListOtukaiView>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            //続くやつは省いているから,反対にして上下どちらがという文字列を一緒にさせる

            var array = info.OpenOtukaiList().Where(x => x.sdata.clear_type != (int)OtukaiClearConditionType.QUEST_CLEAR).Reverse().ToArray();


            // Each view is inserted at Under's current index, so the views stack above Under in
            // array order. Open otukai A, B, C (after QUEST_CLEAR ones are dropped) are reversed
            // and appear as C, B, A.
            foreach(var otukai in array)
            {
                var view = gameObject.Add(resOtukaiView).GetComponent<QuestListOtukaiView>();
                view.transform.SetSiblingIndex(Under.GetSiblingIndex());
                view.SetOtukaiInfo(otukai);
            }
        }

        /// <summary>
        /// Emits info as it stands at click time, meaning the object most recently passed to
        /// SetCell.
        /// </summary>
        public IObservable<QuestReceiveInfo> onClickDetailButton()
        {
            IObservable<QuestReceiveInfo> cells = questDetailButton
                .OnClickAsObservable()
                .Select(_ => info);

            return cells;
        }
    }
}
