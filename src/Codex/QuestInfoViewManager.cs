/*
 * Runs the map screen's received-quest strip: a snapping row of QuestInfoCell objects, left and
 * right arrows, a quest-type badge, and a button that opens the quest list screen.
 * UpdateQuestInfoView rebuilds the cells and keeps sdList parallel to them, so a snap page index
 * also selects that page's static quest data. Start subscribes to that index so each page change
 * fades the badge and refreshes the arrows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Linq;
using UnityEngine.UI;
using Codex;
using UnityEngine.ScreenManagement;
using UnityEngine.EventSystems;
using System;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using ScreenManagement;
using Codex.Quest;

namespace Codex
{
    /**
     * メイン画面 リストウィンドウ以外
     */
    public class QuestInfoViewManager : MonoBehaviour
    {
        [SerializeField] HorizontalLayoutGroup questViewHorizontalLayout;
        [SerializeField] Button rightButton;
        [SerializeField] Button leftButton;
        //クエストタイプ表示用
        [SerializeField] Image QuestTypeImage;
        /// <summary>
        /// Static data per cell, in cell order; index equals page index.
        /// </summary>
        List<Datapool.Staticdata.Questlist> sdList = new List<Datapool.Staticdata.Questlist>();
        [SerializeField] Button QuestListButton;
        [SerializeField] GameObject questInfoCell;
        [SerializeField] ScrollRectSnap scrollSnap;
        [SerializeField] Text notFound;
        [SerializeField] CanvasGroup canvasGroop;
        /// <summary>
        /// Set by UpdateQuestInfoView and read by UpdateScrollButton to find the last page.
        /// </summary>
        private int receivedQuestCount;
        //受注クエストが無い時にクエストリスト以外を無効化して操作しにくくするやつ
        public CanvasGroup canvasGroopPanel;

        void Start()
        {
            rightButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
            leftButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
            QuestListButton.OnClickAsObservable().Subscribe(_ => { 
                //ウィンドウを開く処理
                SingletonBase<ScreenManager>.Instance.PushScreen(ScreenID.Quest, gameObject.GetComponent<MapScreen>(), LoadSceneMode.Additive).Subscribe().AddTo(gameObject);
            }).AddTo(gameObject);

            //スクロールするたびにクエストのタイプ変更
            scrollSnap.hIndex.ObserveEveryValueChanged(x => x.Value).Subscribe(index =>
            {
                // Each index change starts its own fade coroutine, so quick page changes can run
                // overlapping fades.
                StartCoroutine(UpdateQuestType(index));
                UpdateScrollButton(index); //スクロールボタンの処理
            }).AddTo(gameObject);

        }
        
        /// <summary>
        /// クエストの種類が切り替わったときのアニメーション
        /// </summary>
        IEnumerator UpdateQuestType(int index)
        {
            // With no quests there is nothing to index, so the badge is left as is.
            if (sdList.Count == 0) yield break;
            // Fades out over 0.5 s, swaps the sprite while hidden, then fades in over 0.5 s. Type
            // 1 gets the main sprite, types 2 and 3 the sub sprite, and any other type keeps the
            // previous one.
            yield return QuestTypeImage.DOFade(0, 0.5f).onCompleteAsObservable().StartAsCoroutine();
            //暗転してる間に中身変えて再描画
            switch (sdList[index].type)
            {
                case 1: QuestTypeImage.sprite = SpriteLoader.loadSprite("m_map_questdisplay_main"); break;
                case 2:
                case 3: QuestTypeImage.sprite = SpriteLoader.loadSprite("m_map_questdisplay_sub"); break;
            }
            yield return QuestTypeImage.DOFade(1, 0.5f).onCompleteAsObservable().StartAsCoroutine();
        }
        
        public IEnumerator UpdateQuestInfoView(List<Codex.Quest.QuestReceiveInfo> questList)
        {
            // Old cells and sdList are cleared together so indexes stay aligned after the rebuild.
            questViewHorizontalLayout.gameObject.Children().Destroy(); //子要素はすべて破棄
            sdList.Clear();

            receivedQuestCount = questList.Count;
            if (questList != null && receivedQuestCount > 0)
            {
                notFound.enabled = false;
                QuestTypeImage.enabled = true;
                canvasGroop.blocksRaycasts = true;
                // Page count is set to the number of quests before cells are added.
                scrollSnap.InitPageNum(receivedQuestCount,1);

                // With a single quest, snapping is turned off.
                if (receivedQuestCount == 1)
                    scrollSnap.enabled = false;
                else
                    scrollSnap.enabled = true;

                var screen = gameObject.GetComponent<MapScreen>();
                foreach (var q in questList)
                {
                    // Adds a cell instance as a child of the layout, then fills it with the quest
                    // and its static data.
                    var obj = questViewHorizontalLayout.gameObject.Add(questInfoCell).GetComponent<QuestInfoCell>();
                    var qs = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, q.Quest.ID);
                    sdList.Add(qs);
                    obj.UpdateQuestInfo(q, qs, screen);
                }
            }
            else
            {
                notFound.enabled = true;
                QuestTypeImage.enabled = false;
            }
            // The badge is refreshed for page 0, while the arrows use the current hIndex.
            Observable.FromCoroutine(() => UpdateQuestType(0)).StartAsCoroutine();
            UpdateScrollButton(scrollSnap.hIndex.Value);
            yield return null;
        }

        /// <summary>
        /// The right arrow shows unless there are no quests or the index is the last page, and the
        /// left arrow shows when the index is above 0. With 3 quests, index 0 shows only the right
        /// arrow and index 2 shows only the left.
        /// </summary>
        private void UpdateScrollButton(int index)
        {
            //スクロールできない場合はボタンを非表示に
            //スクロールできない場合
            rightButton.gameObject.SetActive(receivedQuestCount == 0 || receivedQuestCount - 1 == index ? false : true);
            //左ボタン
            leftButton.gameObject.SetActive(index > 0 ? true : false);
        }
    }
}
