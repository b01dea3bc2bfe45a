/*
 * Builds a battle detail dialog from the PlayerGuardian_Net passed as the screen argument. Before
 * the screen initializes, it loads a sprite sheet, fills the header and clones the status, ability
 * and gear views. It then wires one toggle to each view's visibility and adds one state cell per
 * buff. The close button is wired in InitializeScreen, and no request data is fetched.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Unity.Linq;
using System;
using UniRx;
using System.Linq;
using Codex.CODEX.Web.BattleApi;
using TMPro;
using Codex.CODEX.API;
using Codex.CODEX.Web.GuardianApi;

namespace Codex
{

    public class BattleGuardianDetailDialog : ScreenBase
    {

        [SerializeField]
        private Image guardianElement;
        
        [SerializeField]
        private Text guardianName;

        [SerializeField]
        private Text guardianRace;

        [SerializeField]
        private Image guardianThumbnail;

        [SerializeField]
        private GameObject rarityLayout;

        [SerializeField]
        private GameObject abilityViewRes;

        [SerializeField]
        private GameObject statusViewRes;

        [SerializeField]
        private GameObject gearViewRes;


        [SerializeField]
        private Toggle statusToggle;

        [SerializeField]
        private Toggle abilityToggle;

        [SerializeField]
        private Toggle gearToggle;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private GameObject stateContent;

        [SerializeField]
        private GameObject stateCellRes;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
			// The argument must be a PlayerGuardian_Net, because the as cast yields null for any
			// other type.
			var gd = this.Argument  as PlayerGuardian_Net;
            // Waits for the sprite sheet load to finish before any sprite below is assigned.
            yield return SpriteLoader.LoadSpriteSheets(new[] { gd.SD_Guardian.TpsheetIcon() }, this).StartAsCoroutine();

			guardianElement.sprite = gd.SD_Guardian.elementSprite();
			guardianName.text = gd.name;
            guardianRace.text = gd.playerGuardianInfo.RaceName;            
			guardianThumbnail.sprite = gd.SD_Guardian.Sprite();
			guardianThumbnail.material = gd.SD_Guardian.Material();

			//レアリティを非表示
			rarityLayout.Children().Skip(gd.rarity).SetActive(false);
            
            // Builds an all-false array the same length as newAbility, so neither view marks any
            // ability as new.
            bool[] isNew = gd.playerGuardianInfo.newAbility.Select(x => false).ToArray();

            // All three views are cloned under the dialog at the same anchored position. After
            // setup only the status view stays active, and the ability and gear views are hidden.
            var statusView = this.gameObject.Add(this.statusViewRes, TransformCloneType.KeepOriginal).GetComponent<DetailStatusView>();
            var abilityView = this.gameObject.Add(this.abilityViewRes, TransformCloneType.KeepOriginal).GetComponent<DetailAbilityView>();
            var gearView = this.gameObject.Add(this.gearViewRes, TransformCloneType.KeepOriginal).GetComponent<DetailGearView>();


            statusView.rect.SetAnchoredPos(new Vector2(247f, 3f));
            abilityView.rect.SetAnchoredPos(new Vector2(247f, 3f));
            gearView.rect.SetAnchoredPos(new Vector2(247f, 3f));

            statusView.SetData(gd.playerGuardianInfo, isNew);
            abilityView.SetData(gd.playerGuardianInfo, isNew);
            abilityView.SetActive(false);

			gearView.SetData(gd.playerGuardianInfo, isBattle: true);
            gearView.SetActive(false);

            // Each subscription is tied to the dialog's GameObject, so it ends when the dialog is
            // destroyed.
            statusToggle.OnValueChangedAsObservable()
                .Subscribe(ison =>
                {
                    statusView.SetActive(ison);
                })
                .AddTo(gameObject);
            
            abilityToggle.OnValueChangedAsObservable()
                .Subscribe(ison =>
                {
                    abilityView.SetActive(ison);
                })
                .AddTo(gameObject);
            
            gearToggle.OnValueChangedAsObservable()
                .Subscribe(ison =>
                {
                    gearView.SetActive(ison);
                })
                .AddTo(gameObject);

            // Clones one cell into stateContent for each entry buffAbility returns. An empty
            // result leaves the list empty.
            foreach (var state in gd.buffAbility())
            {
                var stateCell = this.stateContent.Add(this.stateCellRes, TransformCloneType.KeepOriginal).GetComponent<BattleDetailStateCell>();
                stateCell.SetStateAbility(state);
            }

            yield break;
        }
        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            // Closes the dialog through the ScreenManager singleton. The subscription is tied to
            // this GameObject.
            this.closeButton.OnClickAsObservable().Subscribe(_ => SingletonBase<ScreenManager>.Instance.CloseDialog()).AddTo(this.gameObject);
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

    }
}
