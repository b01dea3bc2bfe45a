/*
 * Fills one ranking-list row from a RankingTableData item: counts and points, a rank badge or
 * number, the guardian thumbnail, user name and rank, and a frame on the viewer's own row. The
 * last item is cached, so the single tap subscription made on the first UpdateContent always reads
 * the row currently shown, even after the cell is refilled. That subscription is disposed in
 * OnDestroy.
 */
using ScreenManagement;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex.Ranking
{
    public class RankingTableCell : TableViewCell<RankingTableData>
    {
        [SerializeField] private Text EventRankText;
        [SerializeField] private Text UserNameText;
        [SerializeField] private Text UserRankText;
        [SerializeField] private Text EventPointText;
        [SerializeField] private Text TrophyNumText;

        [SerializeField] private Image EventRankIcon;

        [SerializeField] private Image frame;

        [SerializeField] private GameObject EventPointSitaji;
        [SerializeField] private GameObject TrophyNumSitaji;

        [SerializeField] private GuardianCellController guardian;

        private System.IDisposable longDownDisposer;

        RankingTableData cacheItemData;

        public RankingTableCell()
        {
        }

        public override void UpdateContent(RankingTableData itemData)
        {
            this.cacheItemData = itemData;
            this.TrophyNumText.text = this.cacheItemData.EventPoint.ToString();
            // TOTAL rows show EventPoint in TrophyNumText; other views show ClearNum there and
            // fill EventPointText, which TOTAL rows leave unchanged.
            if (this.cacheItemData.RankingType != RANKING_VIEW_TYPE.TOTAL)
            {
                this.TrophyNumText.text = this.cacheItemData.ClearNum.ToString();
                // "#,0" groups thousands, so 12345 becomes "12,345" followed by a smaller "pt".
                this.EventPointText.text = $"{this.cacheItemData.EventPoint:#,0}<size=24>pt</size>";
            }
            // Any rank of 3 or below gets a sprite named from the rank, e.g. rank 2 loads
            // "mr_rank2", and the text is hidden.
            if (this.cacheItemData.event_rank <= 3)
            {
                this.EventRankIcon.enabled = true;
                this.EventRankIcon.sprite = SpriteLoader.loadSprite("mr_rank" + this.cacheItemData.event_rank);
                this.EventRankText.enabled = false;
            }
            else
            {
                this.EventRankIcon.enabled = false;
                this.EventRankText.text = this.cacheItemData.event_rank.ToString();
                this.EventRankText.enabled = true;
            }

            this.guardian.SetThumbnail(this.cacheItemData.gInfo);

            // The subscription is made once per cell and reused on every refill.
            if (this.longDownDisposer == null)
            {
                // FirstOrDefault with RepeatSafe takes one click and then subscribes again; AddTo
                // also ends it with this GameObject.
                this.longDownDisposer = this.guardian.onClickAsObservable().FirstOrDefault().RepeatSafe().Subscribe(gd =>
                {
                    // The detail screen opens only for a guardian with info and when the current
                    // row allows it.
                    if (gd != null && gd.GuardianInfo != null && this.cacheItemData.isEnableLongTap)
                    {
                        SingletonBase<ScreenManager>.Instance.PushScreen(ScreenType.GUARDIAN_DETAIL_SCREEN, new GuardianDetailScreen.GuardianDetailSetting(gd.GuardianInfo, true)).StartAsCoroutine();
                    }
                }).AddTo(base.gameObject);
            }
            this.UserNameText.text = this.cacheItemData.UserName;
            this.UserRankText.text = $"{this.cacheItemData.UserRank}";
            this.frame.enabled = this.cacheItemData.isMine;

            base.UpdateContent(this.cacheItemData);
        }

        protected override void OnDestroy()
        {
            if(this.longDownDisposer != null)
            {
                this.longDownDisposer.Dispose();
                this.longDownDisposer = null;
            }
            base.OnDestroy();
        }

        protected override IEnumerator Start()
        {
            // An empty coroutine replaces the base Start, so no base start-up work runs.
            yield break;
        }
    }
}
