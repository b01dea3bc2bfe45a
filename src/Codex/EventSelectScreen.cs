/*
 * Builds a paged list of currently open event areas and sends the player to area selection or a
 * dialog when a cell is tapped. BeforeInitializeScreen loads sprite sheets, prefabs and quest boss
 * thumbnails, filters and sorts the area data, splits it into pages of MAX_STAGE_NUM and creates
 * one empty container per page. LoadEventCells fills a page with cells only when that page is
 * first shown, then merges the cells' clicks into OpenStage. currentPageIndex and isMove are
 * shared by the page buttons, MovePage and the scroll helpers. Per-page scroll positions go into
 * TemporarilySaved when the screen is left and are read back, once each, the next time a page is
 * shown.
 */
using Codex.DiamondSetting;
using DG.Tweening;
using Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using Unity.Linq;
using jalraren.battle.v20150427;

namespace Codex
{
    public class EventSelectScreen : ScreenBase
    {
        //ページ送りボタンを押した時の移動量
        const float PAGE_MOVE_PARAM = 1130.0f;
        /// <summary>
        /// X position of page 0; MovePage slides to PAGE_DEFAULT_POS - PAGE_MOVE_PARAM * index,
        /// e.g. page 2 gives -558 - 2260 = -2818.
        /// </summary>
        const float PAGE_DEFAULT_POS = -558.0f;
        //[Argument]代わりに使うチュートリアルエリア
        const int TUTORIAL_AREA = 4;

        /// <summary>
        /// Areas per page: the area at sorted position i lands on page i / 10, so 23 areas give
        /// pages 0, 1 and 2 holding 10, 10 and 3.
        /// </summary>
        const int MAX_STAGE_NUM = 10;

        [SerializeField]
        private GameObject scrollContainer;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private Button returnButton;
        [SerializeField]
        private Button scaduleButton;
        [SerializeField]
        private Button BackButton;

        [SerializeField]
        private GameObject Mask;

        List<GameObject> PageList = new List<GameObject>();
        /// <summary>
        /// Indexed by page number, matching the keys of divideEventList and the values of
        /// currentPageIndex.
        /// </summary>
        List<CustomScrollView> ContainerList = new List<CustomScrollView>();

        int pageNum;
        /// <summary>
        /// True while the page slide tween runs; the next and return buttons ignore clicks while it
        /// is set.
        /// </summary>
        bool isMove;

        int currentPageIndex;

        bool fromBanner;
        /// <summary>
        /// -1 means the screen was not opened from a banner.
        /// </summary>
        int bannerEventId = -1;

        GameObject resEventPage;
        GameObject resEventItem;

        Datapool.Staticdata.Arealist[] areaData;
        /// <summary>
        /// Page index to the areas shown on that page, in areaData order.
        /// </summary>
        Dictionary<int, Datapool.Staticdata.Arealist[]> divideEventList;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield return Observable.StartAsCoroutine(SpriteLoader.LoadSpriteSheet("ScreenMenu", this));
            yield return Observable.StartAsCoroutine(SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MAP, this));

            yield return Observable.StartAsCoroutine(AssetLoader.loadPrefab("EventSelectPage"), (result) =>
            {
                resEventPage = result;
            });

            yield return Observable.StartAsCoroutine(AssetLoader.loadPrefab("EventSelectItem"), (result) =>
            {
                resEventItem = result;
            });

            yield return Observable.StartAsCoroutine(ObservableJRpc.GetRankingINFO());
            CheckFromBanner();

            // Sort order (priority descending, then ID ascending) decides which page and row each
            // area gets; areas with is_event 0 or 4, or whose time window has ended, are dropped.
            areaData = DATAPOOL.ROOT.Arealist.Values.OrderByDescending(x => x.priority).ThenBy(x => x.ID).Where(value => value.is_event != 0).Where(value => value.is_event != 4).Where(value => IsActiveEvent(value)).ToArray();

            // エリアごとのステージリストを作る
            divideEventList = areaData.Select((value, index) => new { value, page = index / MAX_STAGE_NUM }).GroupBy(data => data.page).ToDictionary(t => t.Key, t => t.Select(v => v.value).ToArray());
            // With no areas GroupBy yields no groups, so page 0 gets an empty array so that
            // LoadEventCells(0) can still index the dictionary.
            if (!divideEventList.ContainsKey(0))
            {
                divideEventList[0] = new Datapool.Staticdata.Arealist[0];
            }

            // ボスだけを楽園に入れる処理
            List<int> questBossIdList = new List<int>();
            // For each area, the first stage of that area and the wave with the same ID are used
            // to find its quest boss, so all boss thumbnails can be loaded in one batch before any
            // cell is built; areas without a wave are logged and skipped.
            foreach (var area in areaData)
            {
                var stage = DATAPOOL.ROOT.Stagelist.Select(x => x.Value).Where(value => value.area_id == area.ID).FirstOrDefault();
                var areaWave = DATAPOOL.ROOT.Areawave.Select(x => x.Value).Where(x => x.ID == stage.ID).FirstOrDefault();

                bool isBossWave;
                int guardianId;

                if (areaWave == null)
                {
                    CodexUtil.ELog("areaWave isNULL!");
                    continue;
                }

                jalraren.battle.v20150427.stage.query_questboss(areaWave, new int[] { -1 }, out isBossWave, out guardianId);

                // A guardian ID with no Enemy_guardian entry adds nothing to the list.
                var guardian = DatapoolFinderEx.findById<Datapool.Staticdata.Enemy_guardian, int>(DATAPOOL.ROOT.Enemy_guardian, guardianId);

                if (guardian != null)
                {
                    questBossIdList.Add(guardian.q_gd_id);
                }
            }

            yield return Observable.StartAsCoroutine(ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(questBossIdList.ToArray(), GuardianThumnailType.Icon, this));

            var totalNum = areaData.Count();
            // For example 23 areas give ceil(2.3) = 3 pages; 0 areas give 0, which the next line
            // raises to 1.
            pageNum = Mathf.CeilToInt(totalNum / (float)MAX_STAGE_NUM); //小数点切り上げ
            pageNum = Mathf.Max(pageNum, 1); //最低1ページは作る
            for (int i = 0; i < pageNum; i++)
            {
                // Each page object is named after its index.
                var page = scrollContainer.gameObject.Add(resEventPage);
                page.name = i.ToString();
                var container = page.GetComponent<CustomScrollView>();
                ContainerList.Add(container);
            }

            // Must run after divideEventList is built and after CheckFromBanner has set fromBanner
            // and bannerEventId.
            GetFirstOpenPage(); //初期表示ページを取得

            // The first page's cells are built, then the frame is allowed to end so cell and
            // content sizes exist before the scroll position is set; the slide runs only when the
            // start page is not page 0.
            Observable.FromCoroutine(() => LoadEventCells(currentPageIndex))
                .DelayFrame(1, FrameCountType.EndOfFrame)
                .Do(a => SetScrollPosition(true))
                .Where(a => currentPageIndex != 0)
                .Do(a => MovePage())
                .Subscribe()
                .AddTo(gameObject);

            UpdateScrollButton();

            //OnClickMenuではここの購読を省きたいので、頭だけ実装します.
            OnClickMenuSubject().Do(key => Debug.Log("/***************************" + key)).Subscribe(key =>
            {
                if (CONSTPARAM.Screensetting.ENUM_screen_key.MATCHING_SEARCH_SETTING == key)
                {
                    SingletonBase<ScreenManager>.Instance
                        .PushScreen((int)CONSTPARAM.Screensetting.ENUM_screen_key.MATCHING_SEARCH_SETTING, null, LoadSceneMode.Additive)
                        .Do(_ => SingletonBase<ScreenManager>.Instance.PopLastPushHistory())
                        .StartAsCoroutine();
                }
            }).AddTo(gameObject);

            // The index is changed before the cells load so LoadEventCells builds the new page;
            // clicks are ignored on the last page or while a slide runs, and after a frame the
            // saved scroll of that page is restored, without the banner jump.
            nextButton.OnClickAsObservable().Where(x => !isMove).Where(x => currentPageIndex != pageNum - 1).Do(a => currentPageIndex++).SelectMany(a => LoadEventCells(currentPageIndex)).DelayFrame(1, FrameCountType.EndOfFrame).Subscribe(a => { SetScrollPosition(false); UpdateScrollButton(); MovePage(); }).AddTo(gameObject);
            returnButton.OnClickAsObservable().Where(x => !isMove).Where(x => currentPageIndex != 0).Do(a => currentPageIndex--).SelectMany(a => LoadEventCells(currentPageIndex)).DelayFrame(1, FrameCountType.EndOfFrame).Subscribe(a => { SetScrollPosition(false); UpdateScrollButton(); MovePage(); }).AddTo(gameObject);

            // The tips view is darkened before the schedule screen is requested.
            scaduleButton.OnClickAsObservable().Do(a => SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true)).SelectMany(a => SingletonBase<ScreenManager>.Instance.SetNextScreen((int)CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_SCHEDULE, null)).Subscribe().AddTo(gameObject);

            BackButton.OnClickAsObservable().Subscribe(a => SingletonBase<ScreenManager>.Instance.OnBackPressed()).AddTo(gameObject);

        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        public override void ViewDidDisappear()
        {
            // Saves scroll positions so they can be restored when this screen is built again.
            SaveScroolPosition();
            base.ViewDidDisappear();
        }

        public override void onBackPressed()
        {
            SaveScroolPosition();
            base.onBackPressed();
        }

        /// <summary>
        /// バナーズからの遷移かどうか
        /// </summary>
        void CheckFromBanner()
        {
            // The banner ID is consumed and reset to -1, so a later visit that did not come from a
            // banner does not jump again.
            bannerEventId = TemporarilySaved.event_banner_id;
            fromBanner = bannerEventId != -1;
            TemporarilySaved.event_banner_id = -1;

            // Any bool Argument, true or false, turns the mask on.
            if ((Argument as bool?) != null)
            {
                Mask.SetActive(true);
            }
        }

        /// <summary>
        /// 初回表示ページを取得する (バナーからの受け取り
        /// </summary>
        void GetFirstOpenPage()
        {
            if (!fromBanner)
            {
                return;
            }

            var sdEvent = DatapoolFinderEx.findById<Datapool.Staticdata.Arealist, int>(DATAPOOL.ROOT.Arealist, bannerEventId);

            if (sdEvent == null)
            {
                CodexUtil.ELog(string.Format("バナーに指定されたイベントは存在しません [areaId]:{0}", bannerEventId));
                return;
            }

            if (!IsActiveEvent(sdEvent))
            {
                CodexUtil.ELog(string.Format("バナーに指定されたイベントは現在開催されていません [areaId]:{0}", bannerEventId));
                return;
            }

            // Picks the page whose areas contain the banner area; if none matches, FirstOrDefault
            // yields 0.
            currentPageIndex = this.divideEventList.Where(x => x.Value.Any(area => area.ID == bannerEventId)).Select(x => x.Key).FirstOrDefault();
        }

        IEnumerator LoadEventCells(int pageIndex)
        {
            var currentPageContainer = ContainerList[pageIndex];

            //すでにロード済みのコンテナは生成しないようにする
            if (currentPageContainer.Children().Count() != 0)
            {
                yield break;
            }

            var wait = new List<IObservable<Unit>>();

            foreach (var cell in divideEventList[pageIndex])
            {
                var item = currentPageContainer.AddCell(resEventItem).GetComponent<EventSelectItem>();
                // Each new cell's Start is awaited below so that clicks are subscribed only after
                // every cell has started.
                wait.Add(item.StartAsObservable());
                //Debug
                CodexUtil.DLog(item.name.Color(Color.yellow));
                item.SetData(cell);
            }

            yield return Observable.WhenAll(wait).StartAsCoroutine();

            // Only cells already under the content object are included in the merged click stream.
            onClickCellAsObservable(currentPageContainer.content).Subscribe(eventData =>
                {
                    OpenStage(eventData);
                }).AddTo(gameObject);
        }

        void SetScrollPosition(bool isInit = false)
        {
            if (isInit && fromBanner)
            {
                MoveTargetEvent(); //バナーから遷移した時は対象バナーまでスクロールする
            }else{
                // The stored value is 1 - verticalNormalizedPosition, so 1 - pos turns it back;
                // the entry is removed so it is used only once.
                var pos = TemporarilySaved.EventScreenScrolPos.GetValue(currentPageIndex);
                TemporarilySaved.EventScreenScrolPos.RemoveSafe(currentPageIndex);
                ContainerList[currentPageIndex].SetScrollPos(Mathf.Clamp(1 - pos, 0, 1)); //位置をセットする 0～1で指定する
            }
        }

        void MoveTargetEvent()
        {
            var container = ContainerList[currentPageIndex];
            var rectHeight = container.rect.rect.height; //コンテンツの表示部分(rect) = 815
            var contentHeight = container.content.GetComponent<RectTransform>().rect.height; //コンテンツの全長
            // Position of the banner area within the current page, which is also the position of
            // its cell because cells are added in the same order.
            var index = this.divideEventList[currentPageIndex].Indexed().Where(x => x.Element.ID == bannerEventId).FirstOrDefault().Index; //[Linq拡張メソッド] インデックスを抜く

            var targetObject = container.Children().ElementAtOrDefault(index);

            if (targetObject == null)
            {
                CodexUtil.ELog(string.Format("targetObject isNull [areaId]: {0}", bannerEventId));
                return;
            }

            var cellHeight = targetObject.GetComponent<RectTransform>().sizeDelta.y;

            //コンテンツ部分の実質的な高さ(位置) :225 * 12 > 815
            if (index * cellHeight < rectHeight)
            {
                return;
            }

            // Fraction of the content above the target cell, e.g. 900 / 2250 = 0.4, passed on as 1
            // - 0.4 = 0.6 with the same inversion SetScrollPosition uses.
            var param = (index * cellHeight) / contentHeight;
            ContainerList[currentPageIndex].SetScrollPos(Mathf.Clamp(1 - param, 0, 1));
        }

        void SaveScroolPosition()
        {
            for (var index = 0; index < ContainerList.Count; index++)
            {
                // Every created page is saved, including pages that were never shown, keyed by
                // page index.
                TemporarilySaved.EventScreenScrolPos.AddSafe(index, 1 - ContainerList[index].scrollRect.verticalNormalizedPosition);
            }
        }

        void OpenStage(Tuple<Datapool.Staticdata.Arealist,long> eventData)
        {
            var localTime = DATAPOOL.ROOT.userdata.ap.nowtime;
            // Item2 comes from the clicked cell and is compared against the server time held in
            // userdata.
            var remainingTime = TimeUtils.GetRemainingTime(localTime, eventData.Item2);

            // A ticket ID of 0 on the area's first stage means no ticket is needed.
            var stageExistsTicket = StageUtil.GetStageSDList(eventData.Item1).First().ticket;
            var isExists = !(stageExistsTicket == 0);
            var currentTicket = DatapoolFinderEx.findById<Datapool.Staticdata.Ticket, int>(DATAPOOL.ROOT.Ticket,stageExistsTicket);
            var currentTicketData = DATAPOOL.ROOT.item_ticket.Where(x => x.id == stageExistsTicket).FirstOrDefault();

            //試練の期限が切れている
            if (eventData.Item1.tm_id != 0 && remainingTime.TotalSeconds <= 0)
            {
                var sdDialog = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, 3);
                ObservableDialog.Create(sdDialog)
                    .Subscribe(__ => SingletonBase<ScreenManager>.Instance.CloseDialog())
                    .AddTo(gameObject);
            }
            else
            {
                if ( isExists )
                {
                    // A ticket area with no ticket record, or with a count of 0, shows dialog 6
                    // instead of moving on.
                    if ( currentTicketData == null || currentTicketData.num == 0 )
                    {
                        //チケットが必要なイベントで、チケットを所有していない場合は入場不可のダイアログを表示
                        var sdDialog = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, 6);
                        ObservableDialog.Create(sdDialog)
                            .Subscribe(__ => SingletonBase<ScreenManager>.Instance.CloseDialog())
                            .AddTo(gameObject);
                    }
                    else
                    {
                            //チケットのチェックは AreaSelectScreen で行われる
                        SingletonBase<ScreenManager>.Instance.SetNextScreen((int)CONSTPARAM.Screensetting.ENUM_screen_key.AREASELECT, eventData.Item1.ID)
                            .Subscribe()
                            .AddTo(gameObject);
                    }
                }
                else
                {
                    SingletonBase<ScreenManager>.Instance.SetNextScreen((int)CONSTPARAM.Screensetting.ENUM_screen_key.AREASELECT, eventData.Item1.ID)
                        .Subscribe()
                        .AddTo(gameObject);
                }
            }
        }

        /// <summary>
        /// 開催期限が切れているイベントかどうか
        /// </summary>
        bool IsActiveEvent(Datapool.Staticdata.Arealist sdArea)
        {
            var tm_id = sdArea.tm_id;
            var eventState = 0;

            // tm_id 0 means the area has no time window and always counts as open.
            if (tm_id == 0)
            {
                return true;
            }

            //開催期間を取る
            var check_data = DatapoolFinderEx.findById<Datapool.Staticdata.Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, tm_id);
            eventState = TimeUtils.CheckEvent(check_data);

            // Only a CheckEvent result of -1 counts as closed; any other value counts as open.
            if (eventState != -1)
            {
                return true;
            }

            return false;
        }

        public IObservable<Tuple<Datapool.Staticdata.Arealist, long>> onClickCellAsObservable(GameObject parent)
        {
            List<IObservable<Tuple<Datapool.Staticdata.Arealist, long>>> ClickList = new List<IObservable<Tuple<Datapool.Staticdata.Arealist, long>>>();

            // Collects the click stream of every EventSelectItem under parent when the method is
            // called; cells added later are not included.
            var Clicks = parent.Children().OfComponent<EventSelectItem>().Select(cell => cell.OnClickCellAsObservable());

            Clicks.ToList().ForEach(click =>
            {
                ClickList.Add(click);
            });

            var MergedClick = Observable.Merge(ClickList);

            return MergedClick;
        }

        void UpdateScrollButton()
        {
            // Next is hidden when there is a single page or on the last page; return is hidden on
            // page 0.
            nextButton.gameObject.SetActive(pageNum != 1 && pageNum - 1 != currentPageIndex);
            returnButton.gameObject.SetActive(currentPageIndex > 0);
        }

        public void MovePage()
        {
            isMove = true;
            // Slides for 0.3 seconds to the page's X position; isMove is cleared in the completion
            // callback.
            LeanTween.moveLocalX(scrollContainer, PAGE_DEFAULT_POS - (PAGE_MOVE_PARAM * currentPageIndex), 0.3f)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnComplete((_) =>
                {
                    isMove = false;
                });
        }

        void OnDisable()
        {
            // Cancels every LeanTween tween, not only this screen's, and passing true runs
            // completion callbacks, so isMove is reset.
            LeanTween.cancelAll(true);
        }

        int skipcount = 0;
        void OnEnable()
        {
            // The first enable is skipped; later re-enables play a slide-in.
            if(skipcount==0)
            {
                skipcount++;
                return;
            }

            // The screen is centered, sized to its parent and shifted right by one eighth of its
            // width (1136 wide gives 142), then faded in and slid to 0 together over
            // ScreenShowAnimationTime.
            var CanvasGroup = gameObject.SafeAddComponent<CanvasGroup>();
            CanvasGroup.alpha = 0f;

            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = gameObject.Parent().GetComponent<RectTransform>().rect.size;
            var width = rect.sizeDelta.x;

            var vp = width / 8f;

            rect.SetAnchoredPosX(vp);

            var seq = DOTween.Sequence();
            seq.Append(CanvasGroup.DOFade(1f, ScreenManager.ScreenShowAnimationTime).SetEase(Ease.Linear));
            seq.Join(rect.DOAnchorPosX(0f, ScreenManager.ScreenShowAnimationTime).SetEase(Ease.Linear));
        }

        void OnDestroy()
        {
            // Drops the prefab references once the screen is destroyed.
            resEventItem = resEventPage = null;
        }
    }
}
