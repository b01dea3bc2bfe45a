/*
 * Builds a horizontal banner carousel from an array of BannerInfo. SetUp stores the data, starts
 * both arrow animations and waits for UpdateBannerView, which creates one banner cell and one
 * page-indicator dot per entry, loading each image before moving on. Only after every cell exists
 * does it watch the snap's horizontal index to repaint the dots and start the snap's auto-scroll.
 * Clicks from all cells are merged into one stream that routes by banner type to a screen, dialog
 * or shop. Each subscription is bound to this GameObject with AddTo, so it ends when the object is
 * destroyed.
 */
namespace Codex
{
    using System.Collections;
    using System.Collections.Generic;
    using Codex.shop;
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;
    using Unity.Linq;
    using DG.Tweening;

    public class BannerScroller : Object2D
    {
        /// <summary>
        /// Indicator dots, one per banner, in banner order, so a dot's index matches the snap index
        /// passed to PageUpdate.
        /// </summary>
        private List<GameObject> pageList = new List<GameObject>();
        private List<BannerInfo> bannerList = new List<BannerInfo>();
        /// <summary>
        /// One click stream per built cell; the list is merged only once, in UpdateBannerView, so
        /// streams added after that merge are not listened to.
        /// </summary>
        private List<IObservable<BannerInfo>> clickBannerList = new List<IObservable<BannerInfo>>();

        private const int AUTO_SCROLL_TIME = 3;

        [SerializeField]
        private HorizontalLayoutGroup BannerViewHorizontalLayout;
        [SerializeField]
        private GameObject rightButton;
        [SerializeField]
        private GameObject leftButton;
        [SerializeField]
        private GameObject BannerObject;
        [SerializeField]
        private ScrollRectSnap scrollSnap;
        [SerializeField]
        private HorizontalLayoutGroup Pages;
        [SerializeField]
        private GameObject pageObject;
        [SerializeField]
        private Sprite pageEmpty;
        [SerializeField]
        private Sprite pageSelect;

        public BannerScroller()
        {
        }

        public IEnumerator SetUp(BannerInfo[] bannerData)
        {
            // Appends to any banners already stored; UpdateBannerView walks the whole list.
            bannerList.AddRange(bannerData);
            //バナースクロールの矢印のアニメーション.
            rightButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
            leftButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();

            // Waiting here means every cell and dot exists before the index subscription below can
            // call PageUpdate.
            yield return Observable.FromCoroutine(UpdateBannerView).StartAsCoroutine();
            //バナー切り替え.
            scrollSnap.hIndex.ObserveEveryValueChanged(x => x.Value).Subscribe(value => PageUpdate(value)).AddTo(gameObject);

            // AUTO_SCROLL_TIME (3) is handed to the snap's AutoScroll coroutine; PauseAutoScroll
            // forwards pause requests to the same snap.
            Observable.FromCoroutine(() => scrollSnap.AutoScroll(AUTO_SCROLL_TIME)).Subscribe().AddTo(gameObject);
            yield break;
        }

        /// <summary>
        /// Resets every dot to the empty sprite, then marks the one at value; value must be a valid
        /// index into pageList, and with no dots nothing happens.
        /// </summary>
        private void PageUpdate(int value)
        {
            if (pageList.Count != 0)
            {
                foreach (var page in pageList)
                {
                    page.GetComponent<Image>().sprite = pageEmpty;
                }

                pageList[value].GetComponent<Image>().sprite = pageSelect;
            }
        }

        /// <summary>
        /// Clones BannerObject as a child of the banner layout, maps its button clicks to this
        /// banner, waits for its sprite, and only then adds the matching dot.
        /// </summary>
        IEnumerator SetBanner(BannerInfo banner)
        {
            var cell = BannerViewHorizontalLayout.gameObject.Add(BannerObject);

            cell.SetActive(true);

            var clickStream = cell.GetComponent<Button>().OnClickAsObservable().Select(_ => banner);

            clickBannerList.Add(clickStream);

            // The sprite path is the directory for the banner's type joined with its file name;
            // the loaded sprite replaces the cell's Image sprite.
            yield return Observable.StartAsCoroutine<Sprite>(
                AssetLoader.loadSprite(
                    BannerInfoExtension.GetBannerImageDirectoryPath(banner.type) + banner.banner), 
                img => cell.GetComponent<Image>().sprite = img);

            var page = Pages.gameObject.Add(pageObject);
            pageList.Add(page);
        }

        public void PauseAutoScroll(bool pausestatus)
        {
            scrollSnap.PauseAutoScroll(pausestatus);
        }

        public IEnumerator UpdateBannerView()
        {
            // Each banner is awaited in turn, so images load one at a time and cells and dots keep
            // the list's order.
            foreach (var banner in bannerList)
            {
                yield return SetBanner(banner);
            }

            // Most branches block touches with TouchEventKill(true) before navigating and unblock
            // them when the transition's stream emits. Type 3 navigates to screen 49, or sends the
            // EVENT_SELECT menu action if the last screen was already 49. Type 4 opens a dialog
            // and only unblocks touches. Type 5 opens the coin shop in place when the current
            // screen key is already 56. Any other type opens the coin shop.
            OnClickBannerAsObservables().Subscribe(clickedBanner =>
            {
                switch (clickedBanner.type)
                {
                    case 1:
                        TemporarilySaved.selectedGachaId = clickedBanner.jump_point;
                        ScreenManager.Instance.CurrentScreen.TouchEventKill(true);
                        ScreenManager.Instance.SetNextScreen(50, null)
                            .Subscribe(_ => ScreenManager.Instance.CurrentScreen.TouchEventKill(false))
                            .AddTo(gameObject);
                        break;
                    case 2:
                        ScreenManager.Instance.CurrentScreen.TouchEventKill(true);
                        ScreenManager.Instance.SetNextScreen(15, null)
                            .Subscribe(_ => ScreenManager.Instance.CurrentScreen.TouchEventKill(false))
                            .AddTo(gameObject);
                        break;
                    case 3:
                        TemporarilySaved.event_banner_id = clickedBanner.jump_point;
                        if (ScreenManager.Instance.getLastScreenId != 49)
                        {
                            TemporarilySaved.home_option_id = 1;
                            ScreenManager.Instance.CurrentScreen.TouchEventKill(true);
                            ScreenManager.Instance.SetNextScreen(49, null).StartAsCoroutine();
                        }
                        else
                        {
                            ScreenManager.Instance.SendMenuButtonAction(CONSTPARAM.Screensetting.ENUM_screen_key.EVENT_SELECT);
                        }
                        break;
                    case 4:
                        TemporarilySaved.selectedInfoId = clickedBanner.jump_point;
                        ScreenManager.Instance.ShowDialog("NoticeBase", null, false)
                            .Subscribe(_ => ScreenManager.Instance.CurrentScreen.TouchEventKill(false))
                            .AddTo(gameObject);
                        break;
                    case 5:
                        if (ScreenManager.Instance.CurrentScreen.setting.screen_key == 56)
                        {
                            ShopExtensions.OpenCoinShopScreen(gameObject, 56);
                        }
                        else
                        {
                            ScreenManager.Instance.CurrentScreen.TouchEventKill(true);
                            ScreenManager.Instance.SetNextScreen(56, null)
                                .Subscribe(_ => ScreenManager.Instance.CurrentScreen.TouchEventKill(false))
                                .AddTo(gameObject);
                        }
                        break;
                    default:
                        ShopExtensions.OpenCoinShopScreen(gameObject, 56);
                        break;
                }
            }).AddTo(gameObject);
        }

        IObservable<BannerInfo> OnClickBannerAsObservables()
        {
            // Merges the click streams present in the list at call time into one stream of clicked
            // banners.
            return Observable.Merge(clickBannerList);
        }

        protected override void OnDestroy()
        {
            // Clears the click streams before the base class handles destruction.
            clickBannerList.Clear();
            base.OnDestroy();
        }
    }
}
