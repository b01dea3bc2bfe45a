/*
 * Builds the quest list screen by filling four scroll views (event, main, side and cleared) with
 * cells from DATAPOOL, then merging the cells' detail-button streams to open a detail dialog.
 * Closing the dialog of an accepted quest clears and rebuilds every list. A cleared quest's dialog
 * offers a replay, which returns to or opens the map screen and starts the adventure there. Each
 * rebuild replaces the shared CompositeDisposable, so the dialog subscriptions it holds belong to
 * the newest build only. When this screen was opened from a MapScreen, destroying it asks that map
 * to refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Unity.Linq;
using CodexData;
using CodexDataPath;
using Datapool.Staticdata;
using System;

namespace Codex.Quest
{
    ///<summary>クエスト一覧画面</summary>
    public class QuestListScreen : ScreenBase
    {
        [SerializeField]
        Button backButton;
        [SerializeField]
        CustomScrollView mainQuestScrollView;
        [SerializeField]
        CustomScrollView eventQuestScrollView;
        [SerializeField]
        CustomScrollView sideQuestScrollView;
        [SerializeField]
        CustomScrollView clearQuestScrollView;
        [SerializeField]
        GameObject resQuestDetailDialog;
        [SerializeField]
        GameObject questReceiveCell;
        [SerializeField]
        GameObject questClearCell;
        [SerializeField]
        Text EmptyText;


        /// <summary>
        /// Holds the dialog and replay subscriptions made by the latest UpdateScreen; it is
        /// replaced on each rebuild and disposed in OnDestroy.
        /// </summary>
        CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// The order matters: sprites load first, then cells are built, then the tab check runs,
        /// and that check counts the children the rebuild just created.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // スプライトを先にロードしておく
            yield return SpriteLoader.LoadSpriteSheet("Quest", this)
                .StartAsCoroutine();
            // 出来ていない状態でリストを作ると枠だけになりしばらくするとスプライトが表示される
            yield return UpdateScreenAsync()
                .StartAsCoroutine();
            OnClickTab(1);
            // The as-cast yields null for any other argument, which later makes IsMapChild false
            // and skips the map refresh in OnDestroy.
            parent = Argument as MapScreen;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            // Reads parent as set by BeforeInitializeScreen; the result decides whether a replay
            // goes back to the existing map or opens a new one.
            IsMapChild = parent != null;
            backButton
                .OnClickAsObservable()
                .Subscribe(_ =>
               {
                   SingletonBase<ScreenManager>.Instance.OnBackPressed();
               })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Click streams of accepted-quest cells and cleared-quest cells; UpdateScreen appends to
        /// them and the two OnClickDetail methods merge them.
        /// </summary>
        private List<IObservable<QuestReceiveInfo>> clickDetailList = new List<IObservable<QuestReceiveInfo>>();
        private List<IObservable<Datapool.Staticdata.Questlist>> clickDetailSDList = new List<IObservable<Datapool.Staticdata.Questlist>>();
        /// <summary>
        /// Destroys every cell in all four scroll views so UpdateScreen can refill them; the two
        /// click lists are left untouched.
        /// </summary>
        private void InitScreen(){
            
            mainQuestScrollView.Children().Destroy();
            eventQuestScrollView.Children().Destroy();
            sideQuestScrollView.Children().Destroy();
            clearQuestScrollView.Children().Destroy();  
        }

        /// <summary>
        /// Wraps UpdateScreen so it can be awaited as a coroutine or simply subscribed to.
        /// </summary>
        private IObservable<Unit> UpdateScreenAsync()
        {
            return Observable.FromCoroutine(() => {
                return UpdateScreen();
                } );
        }

        private IEnumerator UpdateScreen()
        {
            // Drops the previous dialog subscriptions before new ones are made, so handlers from
            // an earlier rebuild do not also react to clicks.
            disposable.Dispose();
            disposable = new CompositeDisposable();
            // Collects each cell's SetCellAsync so the subscriptions further down are set up only
            // after every cell has finished setting itself up.
            var createCellList = new List<IObservable<Unit>>();

            var eventQuestList = DATAPOOL.ROOT.questReceives.EventQuestList();
            // Accepted quests use QuestReceiveCell; each cell goes into its category's view and
            // its click stream goes into clickDetailList.
            foreach (var quest in eventQuestList)
            {
                    var otukai = eventQuestScrollView.AddCell(questReceiveCell).GetComponent<QuestReceiveCell>();
                    createCellList.Add(otukai.SetCellAsync(quest));
                    clickDetailList.Add(otukai.onClickDetailButton());
             }
            var mainQuestList = DATAPOOL.ROOT.questReceives.MainQuestList();
            foreach (var quest in mainQuestList)
            {
                    var otukai = mainQuestScrollView.AddCell(questReceiveCell).GetComponent<QuestReceiveCell>();
                    createCellList.Add(otukai.SetCellAsync(quest));
                    clickDetailList.Add(otukai.onClickDetailButton());
            }

            var subQuestList = DATAPOOL.ROOT.questReceives.SubQuestList();
            foreach (var quest in subQuestList)
            {
                var otukai = sideQuestScrollView.AddCell(questReceiveCell).GetComponent<QuestReceiveCell>();
                createCellList.Add(otukai.SetCellAsync(quest));
                clickDetailList.Add(otukai.onClickDetailButton());
            }
            // Cleared quests use QuestClearCell, whose click stream yields static Questlist data
            // instead of a QuestReceiveInfo.
            var completeQuestList = DATAPOOL.ROOT.questClearInfo.ClearQuestList();
            foreach (var quest in completeQuestList)
            {
                var otukai = clearQuestScrollView.AddCell(questClearCell).GetComponent<QuestClearCell>();
                createCellList.Add(otukai.SetCellAsync(quest));
                clickDetailSDList.Add(otukai.onClickDetailButton());
            }

            yield return Observable.WhenAll(createCellList)
                .StartAsCoroutine();

            // Shows the detail dialog for the clicked accepted quest; when that dialog is
            // destroyed, every list is cleared and rebuilt. The rebuild subscription is tied to
            // gameObject rather than disposable, so it still runs after a later rebuild has
            // replaced disposable.
            OnClickDetailObservable()
                .SelectMany(result => {
                    return SingletonBase<ScreenManager>.Instance.ShowDialog(resQuestDetailDialog, result);
                    }
                )
                .Subscribe(dialog =>
                {
                    dialog.GetComponent<QuestDetailDialog>()
                    .DestroyAsObservable()
                    .Subscribe(_ => {
                        InitScreen();
                        UpdateScreenAsync()
                        .Subscribe()
                        .AddTo(gameObject);
                    })
                    .AddTo(gameObject);
                })
                .AddTo(disposable);
            
            // For cleared quests the dialog exposes a replay stream; a replay closes the dialog
            // and then starts the adventure with the quest ID and its first otukai_id.
            OnClickDetailSDObservable()
                .SelectMany(result =>{
                    return SingletonBase<ScreenManager>.Instance.ShowDialog(resQuestDetailDialog, result)
                        .Select(g => g.GetComponent<QuestDetailDialog>())
                        ;}
                )
                .Subscribe(dialog =>
                {
                   dialog.onClickReplay()
                        .SelectMany(sdquest => {
                            SingletonBase<ScreenManager>.Instance.CloseDialog();
                            // Inside a map, going back returns to the parent MapScreen, which then
                            // starts the adventure; otherwise the map screen is opened as the next
                            // screen and started once it exists.
                            if (IsMapChild)
                            {
                                return SingletonBase<ScreenManager>.Instance.OnBackPressAsync()
                                    .ForEachAsync(_ =>
                                    {
                                        parent.AdventureStart(sdquest.ID,sdquest.otukai_id[0]);
                                    } );
                            }
                            else
                            {
                                return SingletonBase<ScreenManager>.Instance.SetNextScreen(CodexUtil.SCREEN_ID.MAP_SCREEN_ID)
                                    .Select(screen => screen.GetComponent<MapScreen>())
                                    .ForEachAsync(map => {
                                        map.AdventureStart(sdquest.ID,sdquest.otukai_id[0]);
                                    });
                            }
                        })
                        .StartAsCoroutine();
                })
                .AddTo(disposable);
        }

        /// <summary>
        /// Merges every recorded accepted-quest click stream into one, so a single subscription
        /// handles all the cells.
        /// </summary>
        private IObservable<QuestReceiveInfo> OnClickDetailObservable()
        {
            IObservable<QuestReceiveInfo> cells = Observable.Merge(clickDetailList);

            return cells;
        }
        private IObservable<Datapool.Staticdata.Questlist> OnClickDetailSDObservable()
        {
            IObservable<Datapool.Staticdata.Questlist> cells = Observable.Merge(clickDetailSDList);

            return cells;
        }

        /// <summary>
        /// parent stays null unless Argument was a MapScreen; IsMapChild records that fact in
        /// InitializeScreen.
        /// </summary>
        MapScreen parent;
        bool IsMapChild;

        protected override void OnDestroy()
        {
            // The refresh is tied to parent.gameObject rather than this object, so it keeps
            // running after this screen is destroyed.
            if (parent != null)
            {
                // 親画面で更新が必要ならする
                Observable.FromCoroutine(
                    () =>
                    {
                        return parent.UpdateMapView();
                    }
                )
                .Subscribe()
                .AddTo(parent.gameObject);
            }

            // Disposing here ends the dialog and replay subscriptions held by disposable.
            disposable.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Shows EmptyText only when the chosen category's scroll view has no children. index is
        /// compared with MapCategoryEnum values cast to int, and an index that matches none of them
        /// leaves isEmpty false, which hides the text.
        /// </summary>
        public void OnClickTab(int index)
        {
            EmptyText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.QUEST_LIST_A_07);
            var isEmpty = false; 
            switch (index)
            {
                case (int)MapCategoryEnum.QuestEvent:
                    isEmpty = eventQuestScrollView.Children().Count() == 0;
                    break;
                case (int)MapCategoryEnum.QuestMain:
                    isEmpty = mainQuestScrollView.Children().Count() == 0;
                    break;
                case (int)MapCategoryEnum.QuestSide:
                    isEmpty = sideQuestScrollView.Children().Count() == 0;
                    break;
                // The cleared tab uses its own empty message, replacing the default set above.
                case (int)MapCategoryEnum.QuestClear:
                    isEmpty = clearQuestScrollView.Children().Count() == 0;
                    EmptyText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.QUEST_LIST_A_08);
                    break;
                default:
                    break;
            }

            EmptyText.enabled = isEmpty;
        }
    }
}
