/*
 * Builds and plays the gacha result grid. SetupAsync wraps SetupCore, which splits the lottery
 * result into main and bonus arrays and loads guardian thumbnails and item sprite sheets. It adds
 * one cell per main entry to cellGrid in order, so getItemCells[i] matches resultMainArray[i].
 * AnimationCore later drives the reveal through EffectStart, with nowAnimationCellIndex naming the
 * cell in progress. Skip, SetGuardianDetailButton and ShowGachaOmakeDialog read the arrays filled
 * during setup, so setup must finish first.
 */
namespace Codex
{
    using Codex.Gacha;
    using CONSTPARAM;
    using Datapool.Staticdata;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public partial class GachaResultController : ObjectAnimationBase<int>
    {
        [SerializeField]
        private GameObject cellGrid;
        [SerializeField]
        private GameObject getGuardianCellPrefab;
        [SerializeField]
        private GameObject getItemCellPrefab;
        [SerializeField]
        private GameObject newItemArea;
        [SerializeField]
        private UnityEngine.UI.Image title;
        [SerializeField]
        private UnityEngine.UI.Image buttonImage;
        [SerializeField]
        private GameObject guardianNewGetArea;
        [SerializeField]
        private GameObject gachaOmakeDialog;
        private int gacha_group_id;
        private bool isSingle;
        /// <summary>
        /// Index of the cell being revealed; Skip and the skip trigger compare it against
        /// getItemCells.
        /// </summary>
        private int nowAnimationCellIndex;
        private GachaExtraData[] resultMainArray;
        private List<ResultGachaItem> getItemCells = new List<ResultGachaItem>();
        private GachaExtraData[] resultOmakeArray;
        private GuardianNewGetController newGuardianArea;

        public IObservable<UniRx.Unit> SetupAsync(gacha_lottery_t result)
        {
            return Observable.FromCoroutine(() => this.SetupCore(result), false);
        }

        private IEnumerator SetupCore(gacha_lottery_t result)
        {
            // Starts as one zero id; the subscription below replaces it with the ItemId of each
            // real-guardian entry, and that array is what the thumbnail batch loads.
            int[] playerGdIds = new int[1];
            this.resultMainArray = result.MainArray();
            (from x in this.resultMainArray.ToObservable<GachaExtraData>()
                where x.rewardType == ENUM_reward_type.REWARD_GUARDIAN_REAL
                select x.rewardData.ItemId()).ToArray<int>().Subscribe<int[]>(delegate (int[] x) {
                playerGdIds = x;
            }).AddTo(base.gameObject);
            this.resultOmakeArray = result.OmakeArray();
            // Exactly one main result; it enables the separate new-guardian area and leaves out
            // the tap-to-skip trigger.
            this.isSingle = this.resultMainArray.Length == 1;
            yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(playerGdIds, GuardianThumnailType.Box, (ISpriteUser) this).StartAsCoroutine<UniRx.Unit>();
            foreach (GachaExtraData data in this.resultMainArray)
            {
                // Non-guardian rewards need their sprite sheet before the cell is built; guardian
                // thumbnails were batch-loaded above.
                if (data.rewardType != ENUM_reward_type.REWARD_GUARDIAN_REAL)
                {
                    yield return SpriteLoader.LoadSpriteSheet(data.rewardData.Tpsheet(), (ISpriteUser) this).StartAsCoroutine<UniRx.Unit>();
                }
                if (data.rewardType == ENUM_reward_type.REWARD_GUARDIAN_REAL)
                {
                    Player_guardian guardian = data.rewardData as Player_guardian;
                    GetGuardianCell cell = this.cellGrid.Add(this.getGuardianCellPrefab, Unity.Linq.TransformCloneType.KeepOriginal).GetComponent<GetGuardianCell>();
                    yield return cell.CreateGuardianAsObservable(guardian, data.isNew).StartAsCoroutine<UniRx.Unit>();
                    this.getItemCells.Add(((Component) cell).GetComponent<ResultGachaItem>());
                    // Only a single-result draw gets the new-guardian panel in newItemArea.
                    if (this.isSingle)
                    {
                        this.newGuardianArea = this.newItemArea.Add(this.guardianNewGetArea, Unity.Linq.TransformCloneType.KeepOriginal).GetComponent<GuardianNewGetController>();
                    }
                }
                else
                {
                    // The cell is added even without rewardData, keeping index alignment with
                    // resultMainArray; it is just left unfilled.
                    GameObject cell = this.cellGrid.Add(this.getItemCellPrefab, Unity.Linq.TransformCloneType.KeepOriginal);
                    if (data.rewardData != null)
                    {
                        yield return cell.GetComponent<GetItemCell>().CreateRewardItemAsObservable(data).StartAsCoroutine<UniRx.Unit>();
                    }
                    this.getItemCells.Add(cell.GetComponent<ResultGachaItem>());
                }
            }
        }

        public void SetGuardianDetailButton()
        {
            // Relies on getItemCells lining up with resultMainArray; only guardian cells get a
            // detail button.
            for (int i = 0; i < this.resultMainArray.Length; i++)
            {
                if (this.resultMainArray[i].rewardType == ENUM_reward_type.REWARD_GUARDIAN_REAL)
                {
                    this.getItemCells[i].GetComponent<GetGuardianCell>().SetDetailButton();
                }
            }
        }

        private void Skip()
        {
            // Skips the current cell unless it is a newly obtained real guardian, whose reveal
            // plays in full.
            if (!this.resultMainArray[this.nowAnimationCellIndex].isNew || (this.resultMainArray[this.nowAnimationCellIndex].rewardType != ENUM_reward_type.REWARD_GUARDIAN_REAL))
            {
                this.getItemCells[this.nowAnimationCellIndex].Skip();
            }
        }

        protected override IEnumerator AnimationCore(int gacha_group_id)
        {
            // Stores the group id in a field, then waits until EffectStart with the same id
            // completes.
            this.gacha_group_id = gacha_group_id;
            yield return base.StartCoroutine(this.EffectStart(gacha_group_id));
        }

        public void AddSkipTrigger(GameObject screen)
        {
            // Multi-result draws only; pointer-down events pass the filter while cells remain to
            // reveal, and the subscription lives as long as screen.
            if (!this.isSingle)
            {
                screen.AddComponent<ObservableEventTrigger>().OnPointerDownAsObservable().Where<PointerEventData>(delegate (PointerEventData _) {
                    return this.nowAnimationCellIndex < this.getItemCells.Count;
                }).Subscribe<PointerEventData>(delegate (PointerEventData _) {
                }).AddTo(screen);
            }
        }

        public void ShowGachaOmakeDialog()
        {
            // A null bonus array is logged as an error and an empty one shows nothing; otherwise
            // the dialog receives the whole array as its argument.
            if (this.resultOmakeArray == null)
            {
                object[] args = new object[] { "omakeArray null" };
                CodexUtil.ELog(string.Format("{0}", args));
            }
            else
            {
                int length = this.resultOmakeArray.Length;
                if (length > 0)
                {
                    SingletonBase<ScreenManager>.Instance.ShowDialog(this.gachaOmakeDialog, this.resultOmakeArray, false).StartAsCoroutine<GameObject>();
                }
            }
        }
    }
}
