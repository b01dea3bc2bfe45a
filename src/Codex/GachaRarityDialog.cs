/*
 * Shows a paged dialog of rarity tables for one gacha id. BeforeInitializeScreen filters the
 * static gacha_title_info_v2 rows by the id passed as the screen argument and sorts them. It then
 * builds one page indicator and one rarity scroll view per row. PageUpdate is where a page is
 * shown: it swaps indicator sprites, rewrites the type and pattern labels from the row's
 * Gacha_title, and switches the active view. Between InitializeScreen and ViewDidAppear, a
 * per-frame subscription resets each view's scrollbar and hides every view but the current page.
 */
namespace Codex
{
    using CONSTPARAM;
    using Datapool.Staticdata;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using Unity.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class GachaRarityDialog : ScreenBase
    {
        [SerializeField]
        private Sprite pageEmpty;
        [SerializeField]
        private Sprite pageSelect;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private GameObject pageObject;
        [SerializeField]
        private Button prevButton;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private Text gachaType;
        [SerializeField]
        private Text gachaPattern;
        [SerializeField]
        private GameObject rarityViewController;
        [SerializeField]
        private GameObject scrollViewContainer;
        [SerializeField]
        private HorizontalLayoutGroup Pages;
        /// <summary>
        /// Serialized default only; BeforeInitializeScreen overwrites it with the screen argument,
        /// which becomes null when that argument is not an int.
        /// </summary>
        [SerializeField]
        private int? gachaId = new int?(1001);
        /// <summary>
        /// Rows sorted by g_id, loop_n, lot_n; an index into this array is the page number also
        /// used by pageList and rarityViewDic.
        /// </summary>
        private Gacha_title_info_v2[] gachadata;
        private int currentPage;
        private int pageMax;
        private List<GameObject> pageList = new List<GameObject>();
        private Dictionary<int, GameObject> rarityViewDic = new Dictionary<int, GameObject>();
        /// <summary>
        /// Created in InitializeScreen and disposed in ViewDidAppear, so InitializeScreen must have
        /// run first.
        /// </summary>
        private IDisposable dispose;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            this.gachaId = base.Argument as int?;
            int? gachaId = this.gachaId;
            // Keeps rows whose id equals gachaId; a null gachaId matches no row, which gives an
            // empty array and the warning below.
            this.gachadata = (from g in DATAPOOL.ROOT.gacha_title_info_v2
                where g.id == gachaId.GetValueOrDefault() ? gachaId.HasValue : false
                orderby g.selector.g_id, g.selector.loop_n, g.selector.lot_n
                select g).ToArray<Gacha_title_info_v2>();
            // With no rows the dialog builds nothing and attaches no handlers, the close button's
            // included.
            if ((this.gachadata == null) || (this.gachadata.Length == 0))
            {
                CodexUtil.WLog("ガチャデータが見つかりませんでした\u3000ガチャID = " + this.gachaId);
            }
            else
            {
                this.currentPage = 0;
                this.pageMax = this.gachadata.Length;
                this.prevButton.SetActive<Button>(false);
                this.nextButton.SetActive<Button>(false);
                // Arrows appear only with two or more pages; with one page both stay hidden.
                if (1 < this.pageMax)
                {
                    this.prevButton.SetActive<Button>(true);
                    this.nextButton.SetActive<Button>(true);
                    this.prevButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
                    this.nextButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
                    // Wraps around: with pageMax 3, previous on page 0 gives -1 and moves to page
                    // 2, while next on page 2 gives 3 and returns to page 0.
                    this.prevButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                        this.currentPage--;
                        if (this.currentPage < 0)
                        {
                            this.currentPage = this.pageMax - 1;
                        }
                        this.PageUpdate(this.currentPage);
                    }).AddTo(base.gameObject);
                    this.nextButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                        this.currentPage++;
                        if (this.pageMax <= this.currentPage)
                        {
                            this.currentPage = 0;
                        }
                        this.PageUpdate(this.currentPage);
                    }).AddTo(base.gameObject);
                }
                // One indicator and one view per row, in row order, so pageList[i] and
                // rarityViewDic[i] both belong to gachadata[i]. Each view is left active here; the
                // per-frame loop in InitializeScreen hides all but the current one.
                for (int i = 0; i < this.pageMax; i++)
                {
                    GameObject page = this.Pages.gameObject.Add(this.pageObject, Unity.Linq.TransformCloneType.KeepOriginal);
                    this.pageList.Add(page);
                    GameObject rarityView = this.scrollViewContainer.Add(this.rarityViewController, Unity.Linq.TransformCloneType.KeepOriginal);
                    rarityView.name = "GachaRarityScrollView_" + i;
                    rarityView.SetActive(true);
                    rarityView.GetComponent<GachaRarityScrollViewController>().CreateView(this.gachadata[i]);
                    this.rarityViewDic.Add(i, rarityView);
                }
                this.PageUpdate(this.currentPage);
                this.closeButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                    SingletonBase<ScreenManager>.Instance.CloseDialog(false);
                }).AddTo(base.gameObject);
            }
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            // Runs every frame until ViewDidAppear disposes it: sets each view's vertical
            // scrollbar value to 1 and deactivates every view whose key differs from currentPage.
            this.dispose = Observable.EveryGameObjectUpdate().Subscribe<long>(delegate (long _) {
                foreach (GameObject obj2 in this.rarityViewDic.Values)
                {
                    ScrollRect component = obj2.GetComponent<ScrollRect>();
                    if (component != null)
                    {
                        component.verticalScrollbar.value = 1f;
                    }
                }
                foreach (GameObject obj3 in from d in this.rarityViewDic
                    where d.Key != this.currentPage
                    select d.Value)
                {
                    obj3.SetActive(false);
                }
            });
        }

        /// <summary>
        /// value must be a valid index into gachadata and pageList; the click handlers keep it
        /// within 0..pageMax-1.
        /// </summary>
        private void PageUpdate(int value)
        {
            if (this.pageList.Count != 0)
            {
                foreach (GameObject obj2 in this.pageList)
                {
                    obj2.GetComponent<Image>().sprite = this.pageEmpty;
                }
                this.pageList[value].GetComponent<Image>().sprite = this.pageSelect;
            }
            // Labels and the visible view change only when the row's g_id finds a Gacha_title;
            // otherwise just the indicators are updated.
            Gacha_title gacha_title_raw = DatapoolFinderEx.findById(DATAPOOL.ROOT.Gacha_title, this.gachadata[value].selector.g_id);
            if (gacha_title_raw != null)
            {
                string empty = string.Empty;
                // consume_type 5 takes precedence over bulkdraw; a bulkdraw other than 1 or 10
                // leaves the type label empty.
                if (gacha_title_raw.consume_type == 5)
                {
                    empty = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_15, new object[0]);
                }
                else if (gacha_title_raw.bulkdraw == 1)
                {
                    empty = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_04, new object[0]);
                }
                else if (gacha_title_raw.bulkdraw == 10)
                {
                    empty = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_14, new object[0]);
                }
                this.gachaType.text = empty;
                string str2 = string.Empty;
                // Lowest rarity in r_list; it picks the pattern text and is passed into it.
                int showRarity = this.gachadata[value].r_list.Min();
                // Both selectors -1: two or more rares with a minimum rarity above 3 use
                // GACHA_A_43, exactly one rare above 3 uses GACHA_A_44, anything else GACHA_A_30.
                if ((this.gachadata[value].selector.loop_n == -1) && (this.gachadata[value].selector.lot_n == -1))
                {
                    if ((1 < this.gachadata[value].rares.Length) && (3 < showRarity))
                    {
                        str2 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_43, new object[] { showRarity });
                    }
                    else if ((this.gachadata[value].rares.Length == 1) && (3 < showRarity))
                    {
                        str2 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_44, new object[] { showRarity });
                    }
                    else
                    {
                        str2 = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_30, new object[0]);
                    }
                }
                else
                {
                    // Count comes from the positive selector; lot_n is checked last, so when both
                    // are positive lot_n and its texts win. Example: loop_n 5, lot_n -1, two
                    // rares, minimum rarity 4 gives GACHA_A_34 with arguments 5 and 4. With
                    // neither positive, count stays 0 with GACHA_A_31.
                    int count = 0;
                    CONSTPARAM.Screen_text.ENUM_ID text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_31;
                    if (0 < this.gachadata[value].selector.loop_n)
                    {
                        count = this.gachadata[value].selector.loop_n;
                        if (this.gachadata[value].rares.Length == 1)
                        {
                            text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_32;
                        }
                        else
                        {
                            text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_34;
                        }
                        if (showRarity == 3)
                        {
                            text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_42;
                        }
                    }
                    if (0 < this.gachadata[value].selector.lot_n)
                    {
                        count = this.gachadata[value].selector.lot_n;
                        if (this.gachadata[value].rares.Length == 1)
                        {
                            text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_31;
                        }
                        else
                        {
                            text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_33;
                        }
                        if (showRarity == 3)
                        {
                            text = CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_41;
                        }
                    }
                    // Minimum-rarity-3 texts take only the count; the others also take the rarity.
                    if (showRarity == 3)
                    {
                        str2 = TextLocalize.CreateText(text, new object[] { count });
                    }
                    else
                    {
                        str2 = TextLocalize.CreateText(text, new object[] { count, showRarity });
                    }
                }
                this.gachaPattern.text = str2;
                // Hides the first view found active, then activates this page's view.
                this.rarityViewDic.Select<KeyValuePair<int, GameObject>, GameObject>(delegate (KeyValuePair<int, GameObject> x) {
                        return x.Value.gameObject;
                    })
                    .FirstOrDefault<GameObject>(delegate (GameObject go) {
                        return go.activeSelf;
                    }).SetActive(false);
                if (this.rarityViewDic.ContainsKey(value))
                {
                    this.rarityViewDic[value].gameObject.SetActive(true);
                }
            }
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Ends the per-frame scrollbar and hiding loop begun in InitializeScreen.
            this.dispose.Dispose();
        }

        /// <summary>
        /// No request is made; the dialog works from static data alone.
        /// </summary>
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
