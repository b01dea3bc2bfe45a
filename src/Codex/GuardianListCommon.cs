/*
 * Builds and refreshes a guardian list panel. It loads sprite sheets and the sort and visibility
 * dialog prefabs, then passes the owned guardians through a custom predicate, a visibility filter
 * and a sort, and hands the result to a GuardianItemControllerLimited that it links to itself in
 * Awake. CreateScreenAsync must finish before the filter and sort buttons are wired, because their
 * dialogs use the loaded prefabs. The chosen sort key, visibility ids and scroll position are kept
 * in TemporarilySaved, so they outlive this component being destroyed and rebuilt. Refreshes that
 * re-filter and re-sort go through UpdateListView, which also updates the empty-list text and the
 * owned count.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// A UI <see cref="Object2D"/> component that houses 
    /// <para>- A list managed by another unit componenet <see cref="GuardianItemController"/></para>
    /// <para>- Buttons managed by this component itself</para>
    /// <para>- Text (user possession num) also managed by this component itself</para>
    /// </summary>
    public class GuardianListCommon : Object2D
    {
        [SerializeField] GuardianItemControllerLimited guardianItemControllerLimited;
        [SerializeField] Button FilterButton, SortButton;
        [SerializeField] Text GuardianNum, GuardianMaxNum, GuardianNullText;

        /// <summary>
        /// Visibility filter ids; a 1 anywhere in the array shows every guardian regardless of the
        /// other ids, and the value is replaced by TemporarilySaved.VisibleId during setup.
        /// </summary>
        [ReadOnly][SerializeField] int[] VisibleId = new int[] { 1 };
        /// <summary>
        /// Ids passed to the visibility dialog as its starting state; visibleFilter rewrites it
        /// after each non-empty filter, turning a selection containing 1 into ids 2 through 8.
        /// </summary>
        [ReadOnly][SerializeField] int[] OldVisibleId = new int[] { 1 };
        /// <summary>
        /// Sort key read by SortGuardianInfo; the default 12 orders by bornStamp, highest first,
        /// until TemporarilySaved.SortKey replaces it.
        /// </summary>
        [SerializeField][ReadOnly] int SortId = 12;
        /// <summary>
        /// Set to the last sort key other than -1 passed to SortGuardianInfo.
        /// </summary>
        [ReadOnly][SerializeField] int oldSortId = 12;
        /// <summary>
        /// Result of the last UpdateListView: owned guardians after the custom predicate, the
        /// visibility filter and the sort, rebuilt as a new list on each refresh.
        /// </summary>
        [ReadOnly][SerializeField] List<PlayerGuardianInfo> sortedVisibleGuardianCellInfoList = new List<PlayerGuardianInfo>();
        /// <summary>
        /// Non-null guardians of the deck or formation chosen in InitCellInfoList.
        /// </summary>
        [SerializeField][ReadOnly] List<PlayerGuardianInfo> deckGuardianCellInfoList = new List<PlayerGuardianInfo>();

        /// <summary>
        /// Owned guardians that pass customFilter, re-read on each UpdateListView; its count, not
        /// the visible list, is what GuardianNumUpdate shows.
        /// </summary>
        [ReadOnly][SerializeField] List<PlayerGuardianInfo> haveGuardians = new List<PlayerGuardianInfo>();

        public List<PlayerGuardianInfo> SortedVisibleGuardianCellInfoList
        {
            get { return sortedVisibleGuardianCellInfoList; }
            private set { sortedVisibleGuardianCellInfoList = value; }
        }

        public List<PlayerGuardianInfo> DeckGuardianCellInfoList
        {
            get { return deckGuardianCellInfoList; }
            private set { deckGuardianCellInfoList = value; }
        }

        [ReadOnly] [SerializeField] bool isDeck = false;

        private GameObject
            SortDialogRes,
            VisibleDialogRes;

        /// <summary>
        /// Extra predicate applied before any visibility filter; it accepts everything unless
        /// CreateScreenAsync receives a non-null one, and a later call with null keeps the previous
        /// predicate.
        /// </summary>
        Func<PlayerGuardianInfo, bool> customFilter = g => true;
        [SerializeField]
        Scrollbar scrollBar;
        /// <summary>
        /// デッキ編成時にセル押下でOn/Offが切り替わるモードのときtrue（外部から変更する）
        /// </summary>
        public bool IsDeck
        {
            // The value reaches the item controller's DeckSetting only in UpdateListView, so a
            // change here shows after the next refresh.
            set { this.isDeck = value; }
        }

        bool isSellDisable;   //true の場合は販売用チェックをDisable
        public bool IsSellDisable
        {
            get { return isSellDisable; }
            private set { isSellDisable = value; }
        }

        public bool Selectable = true;

        public Subject<GuardianCellController> onClickAsObservable;
        public IObservable<GuardianCellController> OnClickAsObservable()
        {
            // Created lazily on first request, so every caller of this method gets the same
            // Subject.
            return onClickAsObservable ?? (onClickAsObservable = new Subject<GuardianCellController>());
        }

        /// <summary>
        /// 押下不可能なUniqueId
        /// </summary>
        string[] deckDisableUniqueIds = new string[0];

        public string[] DeckDisableUniqueIds
        {
            get { return deckDisableUniqueIds; }
            private set { deckDisableUniqueIds = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Gives the item controller this list before Start runs, so the link exists before any
            // refresh.
            guardianItemControllerLimited.GuardianList = this;
        }

        protected override IEnumerator Start()
        {
            // Restores the scroll position that OnDestroy saved, so a rebuilt list opens where the
            // previous one was left.
            scrollBar.value = TemporarilySaved.gdListScroll;
            yield break;
        }

        /// <summary>
        /// Records the sale option and any predicate, then wraps CreateScreen as an observable that
        /// completes when the coroutine ends; the default deckID 999 selects the formations instead
        /// of a numbered deck.
        /// </summary>
        public IObservable<UniRx.Unit> CreateScreenAsync(bool isSellDisable = false, int deckID = 999, Func<PlayerGuardianInfo, bool> filterPredicate = null)
        {
            IsSellDisable = isSellDisable;
            if (filterPredicate != null)
            {
                this.customFilter = filterPredicate;
            }
            CodexUtil.DLog("isSellDisable = " + IsSellDisable);
            return Observable.FromCoroutine(() => CreateScreen(deckID));
        }

        IEnumerator CreateScreen(int deckId)
        {
            // customFilter is applied first so the per-guardian sprite sheets loaded below cover
            // only guardians that pass it.
            haveGuardians = DATAPOOL.ROOT.HaveGuardians().Where(customFilter).ToList();
            var sprite1Loader = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);
            var sprite2Loader = SpriteLoader.LoadSpriteSheets(haveGuardians.Select(p => p.tpsheet), this);

            // Both sheet loads run together, and the prefabs and list setup wait until both
            // finish.
            yield return Observable.WhenAll(sprite1Loader, sprite2Loader).StartAsCoroutine();

            yield return AssetLoader.loadPrefab("GuardianSortDialog").StartAsCoroutine(obj =>
            {
                SortDialogRes = obj;
            });

            yield return AssetLoader.loadPrefab("GuardianVisibleDialog").StartAsCoroutine(obj =>
            {
                VisibleDialogRes = obj;
            });

            // The sale-check dictionary is static, so selections left from an earlier list are
            // cleared before the cells are built.
            ListCellManager.guardianSaleChecked.Clear();
            InitCellInfoList(deckId);
            // Buttons are wired last, after both dialog prefabs are loaded, because each click
            // passes those prefabs to ShowDialog.
            InitializeButtons();
        }

        void InitCellInfoList(int deckID)
        {
            // Restores the last sort key and visibility ids before the first UpdateListView uses
            // them.
            SortId = TemporarilySaved.SortKey;
            VisibleId = TemporarilySaved.VisibleId;

            // 999 takes the formations and any other id reads that deck; null slots are dropped in
            // both cases.
            if (deckID == 999)
            {
                DeckGuardianCellInfoList = UserData.formations().Where(p => p != null).ToList();
            }
            else
            {
                DeckGuardianCellInfoList = UserData.getDeck(deckID).Where(p => p != null).ToList();
            }
            
            UpdateListView();
        }

        void InitializeButtons()
        {
            // Each filter click opens the visibility dialog seeded with OldVisibleId; a result
            // containing key 9 is ignored, otherwise the keys become the filter, are saved and the
            // list is refreshed, with the subscription ending when this GameObject is destroyed.
            FilterButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(VisibleDialogRes, OldVisibleId))
                .SelectMany(dialog => dialog.GetComponent<GuardianVisibleDialog>().onClickButton())
                .Where(keys => !keys.Any(k => k == 9))
                .Subscribe(keys =>
                {
                    VisibleId = keys;
                    TemporarilySaved.VisibleId = keys;
                    UpdateListView();
                })
                .AddTo(gameObject);

            // Each sort click opens the sort dialog; a key of -1 is discarded, and any other key
            // is applied, saved to TemporarilySaved and shown through a refresh.
            SortButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(SortDialogRes))
                .Select(go => go.GetComponent<GuardianSortDialog>())
                .SelectMany(dialog => dialog.ObservableSortKey())
                .Where(key => key != -1)
                .Subscribe(sortKey =>
                {
                    SortId = sortKey;
                    TemporarilySaved.SortKey = sortKey;
                    UpdateListView();
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// 守護獣リストビューの更新
        /// </summary>
        public void UpdateListView()
        {
            // Owned guardians are re-read on every call, so changes in DATAPOOL appear here before
            // the visibility filter and sort run.
            haveGuardians = DATAPOOL.ROOT.HaveGuardians().Where(customFilter).ToList();
            var list = visibleFilter(VisibleId);
            SortedVisibleGuardianCellInfoList = SortGuardianInfo(SortId, list);

            
            // DeckSetting is set before UpdateGuardianCells so the cells are rebuilt in the
            // current mode.
            guardianItemControllerLimited.DeckSetting = isDeck;
            guardianItemControllerLimited.UpdateGuardianCells();

            // The empty-list text shows whenever the visibility filter leaves nothing, even when
            // guardians are owned.
            if (SortedVisibleGuardianCellInfoList.Count == 0)
            {
                GuardianNullText.enabled = true;
            }
            else
            {
                GuardianNullText.enabled = false;
            }

            GuardianNumUpdate();
        }

        /// <summary>
        /// guardianItemControllerLimited.SetAllCellSelectableStateをラップします
        /// </summary>
        /// <param name="selectable"></param>
        public void SetAllCellSelectableState(bool selectable)
        {
            // Keeps Selectable in step with the state pushed to the cells.
            this.Selectable = selectable;
            this.guardianItemControllerLimited.SetAllCellSelectableState(selectable);
        }

        /// <summary>
        /// guardianItemControllerLimited.UnSetSelectionIconをラップします
        /// </summary>
        public void UnSetSelectionIcon()
        {
            this.guardianItemControllerLimited.UnSetSelectionIcon();
        }

        /// <summary>
        /// guardianItemControllerLimited.SetSelectionIconをラップします
        /// </summary>
        public void SetSelectionIcon()
        {
            this.guardianItemControllerLimited.SetSelectionIcon();
        }

        /// <summary>
        /// 押せなくするUniqueIDリストを変更
        /// </summary>
        /// <param name="uniqueIds">The unique ids.</param>
        public void DeckDisable(string[] uniqueIds)
        {
            // Null or empty entries are dropped from the stored array, while every given id, empty
            // ones included, is still logged.
            deckDisableUniqueIds = uniqueIds.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            foreach (var id in uniqueIds)
            {
                CodexUtil.DLog("DeckDisable id = " + id);
            }
        }

        void GuardianNumUpdate()
        {
            // The count comes from haveGuardians, so it reflects customFilter but not the
            // visibility filter; 105 owned against a maximum of 100 shows "105" in red beside
            // "/100".
            var num = haveGuardians.Count();
            var maxNum = DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata);

            GuardianNum.text = num.ToString();
            GuardianMaxNum.text = "/" + maxNum.ToString();

            if (num > maxNum)
            {
                GuardianNum.color = UnityEngine.Color.red;
            }
            else
            {
                GuardianNum.color = UnityEngine.Color.white;
            }
        }

        /// <summary>
        /// 並び替え
        /// </summary>
        /// <param name="sortType">並び替え種類</param>
        /// <param name="list">リスト情報</param>
        /// <returns></returns>
        List<PlayerGuardianInfo> SortGuardianInfo(int sortType, List<PlayerGuardianInfo> list)
        {
            // Each case picks a primary order and the sort button sprite; all orders are
            // descending except element, which is ascending.
            IOrderedEnumerable<PlayerGuardianInfo> selector = null;

            switch (sortType)
            {
                case 1: //属性順
                    selector = list.OrderBy(x => x.Element);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_01");
                    break;
                case 2: //レベル順
                    selector = list.OrderByDescending(x => x.Level);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_02");
                    break;
                case 3: //レアリティ順
                    selector = list.OrderByDescending(x => x.Rarity);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_03");
                    break;
                case 4: //最大体力順
                    selector = list.OrderByDescending(x => x.MaxHpRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_04");
                    break;
                case 5: //攻撃力順
                    selector = list.OrderByDescending(x => x.MaxAtkRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_05");
                    break;
                case 6: //防御力順
                    selector = list.OrderByDescending(x => x.MaxDefRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_06");
                    break;
                case 7: //魔力順
                    selector = list.OrderByDescending(x => x.MaxMagAtkRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_07");
                    break;
                case 8: //抵抗力順
                    selector = list.OrderByDescending(x => x.MaxMagDefRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_08");
                    break;
                case 9: //幸運順
                    selector = list.OrderByDescending(x => x.MaxLuckRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_09");
                    break;
                case 10: //種族順
                    selector = list.OrderByDescending(x => x.Race);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_10");
                    break;
                case 11: //最大輪廻噴き出し回数順
                    selector = list.OrderByDescending(x => x.RebornCountRP.Value);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_11");
                    break;
                case 12: //入手順
                    selector = list.OrderByDescending(x => x.bornStamp);
                    SortButton.image.sprite = SpriteLoader.loadSprite("g_displayorder_button_12");
                    break;
                default:
                    break;
            }

            // 変更がかかる時だけ
            if (sortType != -1)
            {
                oldSortId = sortType;
            }

            // Ties are broken by ID ascending; two guardians at the same level with IDs 7 and 3
            // come out as 3 then 7 under key 2.
            return selector.ThenBy(x => x.ID).ToList();

        }

        /// <summary>
        /// ビジブルでコンポーネントを生成するか判定
        /// </summary>
        List<PlayerGuardianInfo> visibleFilter(int[] filterIds)
        {
            // Works on haveGuardians, so UpdateListView refreshes that list before calling this.
            var query = haveGuardians;
            var filterDatas = filterIds;

            bool isRecommend = filterIds.Any(x => x == 8);

            //属性でフィルター
            List<PlayerGuardianInfo> data = new List<PlayerGuardianInfo>();

            // Id 1 shows every guardian and takes priority over all other ids.
            if (filterIds.Any(x => x == 1))
            {
                data = query.ToList();
                FilterButton.image.sprite = SpriteLoader.loadSprite("g_displaytype_button_01");
            }
            else
            {
                // With 8 present, an element group is kept whole when its element equals some id
                // minus 1, and other groups keep only guardians whose isSelection is true; ids {3,
                // 8} keep elements 2 and 7 entirely plus selected guardians of any other element.
                if (filterIds.Any(x => x == 8))
                {
                    var enumerable = query.GroupBy(x => x.Element);

                    foreach (var group in enumerable)
                    {
                        // コンパイラきかないので外だし
                        bool compiler(int x) => x - 1 == group.Key;

                        if (filterIds.Any(compiler))
                        {
                            foreach (var guardian in group)
                            {
                                data.Add(guardian);
                            }
                        }
                        else
                        {
                            foreach (var guardian in group)
                            {
                                if (guardian.isSelection)
                                    data.Add(guardian);
                            }
                        }
                    }

                    FilterButton.image.sprite = SpriteLoader.loadSprite("g_displaytype_button_02");
                }
                else
                {
                    // Without ids 1 or 8, only groups whose element equals some id minus 1 are
                    // kept; ids {2, 4} keep elements 1 and 3.
                    var enumerable = query.GroupBy(x => x.Element);

                    foreach (var group in enumerable)
                    {
                        // コンパイラきかないので外だし
                        bool compiler(int x) => x - 1 == group.Key;

                        if (filterIds.Any(compiler))
                        {
                            foreach (var guardian in group)
                            {
                                data.Add(guardian);
                            }
                        }
                    }

                    // Each of ids 2 through 7 sets a sprite numbered id plus 1, so a lone id 3
                    // shows button 04; when more than one of them is present the sprite becomes
                    // 09.
                    var count = 0;
                    foreach (var id in filterIds)
                    {
                        int i = id - 1;

                        if (i == 1 || i == 6 || i == 5 || i == 4 || i == 2 || i == 3)
                        {
                            count++;
                            FilterButton.image.sprite = SpriteLoader.loadSprite("g_displaytype_button_0" + (id + 1));
                        }
                    }
                    if (count > 1)
                    {
                        FilterButton.image.sprite = SpriteLoader.loadSprite("g_displaytype_button_09");
                    }
                }
            }
            
            // An empty id array leaves OldVisibleId unchanged; a selection containing 1 is stored
            // as ids 2 through 8, so the dialog next opens with those ids.
            if (filterIds.Count() != 0)
            {
                if (filterIds.Any(x => x == 1))
                {
                    OldVisibleId = new int[7] { 2, 3, 4, 5, 6, 7, 8 };
                }
                else
                {
                    OldVisibleId = filterIds;
                }
            }

            return data.ToList();
        }

        public void UpdateList()
        {
            // Rebuilds the cells from the current lists without re-reading, re-filtering or
            // re-sorting, unlike UpdateListView.
            guardianItemControllerLimited.UpdateGuardianCells();
        }

        protected override void OnDestroy()
        {
            SortDialogRes = null;
            VisibleDialogRes = null;
            base.OnDestroy();
            // Saves the scroll position for the next Start to restore.
            TemporarilySaved.gdListScroll = scrollBar.value;
            StopAllCoroutines();
        }
    }
}
