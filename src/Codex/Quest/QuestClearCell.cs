/*
 * List cell for one Questlist: SetCell keeps the quest and shows its repeat marker, number and
 * name. It also rebuilds one QuestListOtukaiView per listed Otukailist. The detail button streams
 * the stored quest.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using Unity.Linq;

namespace Codex.Quest
{
    public class QuestClearCell : CustomCellView<Questlist>
    {
        [SerializeField]
        private Image retryImage;

        [SerializeField]
        private Text questNumberText;

        [SerializeField]
        private Text questNameText;

        [SerializeField]
        private Button detailButton;

        [SerializeField]
        private GameObject resOtukaiView;

        [SerializeField]
        private Transform Under;

        private Questlist sdQuest;

        protected override IEnumerator SetCell(Questlist reward)
        {
            sdQuest = reward;
            retryImage.enabled = reward.IsRepeat();
            questNumberText.text = reward.QuestNubmer();
            questNameText.text = reward.name;


            CreateOtukaiViews();

            yield break;
        }

        private void CreateOtukaiViews()
        {
            // Removes views from an earlier SetCell so repeated calls on the same cell do not
            // stack them.
            foreach (Transform child in this.transform)
            {
                if (child.GetComponent<QuestListOtukaiView>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            var otukaiList = sdQuest.OtukaiList();

            // Drops null lookups and entries with clear_type 6, the value CLEAR_TYPE.QUEST holds,
            // then reverses the rest.
            otukaiList = otukaiList.Where(x => x != null)
                .Where(x => x.clear_type != 6)
                .Reverse()
                .ToArray();
            
            foreach (var sdOtukai in otukaiList)
            {
                var view = this.gameObject.Add(resOtukaiView).GetComponent<QuestListOtukaiView>();
                // Each new view takes Under's current index and pushes Under down one. The views
                // therefore end up just above Under in iteration order, which runs from the last
                // otukai_id entry to the first.
                view.transform.SetSiblingIndex(Under.GetSiblingIndex());
                view.SetOtukaiSDInfo(sdOtukai);
            }
        }

        public IObservable<Questlist> onClickDetailButton()
        {
            // sdQuest is read at click time, so clicks after a later SetCell emit the newer quest.
            return detailButton.OnClickAsObservable().Select(_ => sdQuest);
        }
    }
}
