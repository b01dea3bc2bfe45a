/*
 * Shows a guardian's evolution preview and lets the player start the evolution. After loading the
 * material orb thumbnails and two sprite sheets, it wires the status and ability tabs, hooks the
 * evolve button and then fills the view: the current guardian in the guardian set, the evolved
 * form in both detail views, one orb cell per material slot and one star per rarity point.
 * Material setup can clear isEvolved, which EvolveCheck then reads to decide the message and the
 * button state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EnumDefines;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class GuardianEvolScreen : ScreenBase
    {
		[SerializeField]
		private GuardianSet guardianSet;

		[SerializeField]
		private DetailStatusView StatusView;

		[SerializeField]
		private DetailAbilityView AbilityView;

		[SerializeField]
		private ToggleReactiveProperty statusTab;

		[SerializeField]
		private ToggleReactiveProperty abilityTab;

		[SerializeField]
		private GameObject Cells;

		[SerializeField]
		private GameObject Raritys;

		[SerializeField]
		private GameObject resStar;

		[SerializeField]
		private Button EvolveButton;

		[SerializeField]
		private Image Message;

		[SerializeField]
		private ShakeXLoop Arrow;

        private PlayerGuardianInfo gInfo;

		public GameObject imageObject;

        List<EvoOrbCell> orbCells = new List<EvoOrbCell>();

        private PlayerGuardianInfo gEvolvedInfo;

        /// <summary>
        /// Starts true and is only ever set to false, during material cell setup when a slot's num
        /// exceeds its limit.
        /// </summary>
        private bool isEvolved = true;

		protected override void ScreenAnimated()
		{
			base.ScreenAnimated();
			// Starts the arrow shake only once the base screen animation has run.
			Arrow.Set(-5f, 1f);
			Arrow.enabled = true;
		}

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
			// Argument must be a PlayerGuardianInfo; otherwise gInfo is null and the next line
			// throws.
			gInfo = Argument as PlayerGuardianInfo;
            IObservable<Unit> orb = ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(gInfo.MaterialsID, GuardianThumnailType.Orb, this);
            IObservable<Unit> sheet2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);
            IObservable<Unit> sheet3 = SpriteLoader.LoadSpriteSheet("GuardianDetail", this);
            yield return Observable.WhenAll(orb, sheet2, sheet3).StartAsCoroutine();
            // ObserveEveryValueChanged polls isOn every frame; Publish().RefCount() lets the
            // selected and deselected subscriptions share one poll.
            IObservable<bool> statusStream = statusTab.ObserveEveryValueChanged((ToggleReactiveProperty x) => x.Value.isOn).Publish()
                .RefCount();
            statusStream.Where((bool value) => value).Subscribe(delegate
            {
                statusTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_status_button02");
                StatusView.gameObject.SetActive(value: true);
                AbilityView.gameObject.SetActive(value: false);
            }).AddTo(base.gameObject);
            statusStream.Where((bool value) => !value).Subscribe(delegate
            {
                statusTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_status_button01");
            }).AddTo(base.gameObject);
            IObservable<bool> abilityStream = abilityTab.ObserveEveryValueChanged((ToggleReactiveProperty x) => x.Value.isOn).Publish()
                .RefCount();
            abilityStream.Where((bool value) => value).Subscribe(delegate
            {
                abilityTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_ability_button02");
                StatusView.gameObject.SetActive(value: false);
                AbilityView.gameObject.SetActive(value: true);
            }).AddTo(base.gameObject);
            abilityStream.Where((bool value) => !value).Subscribe(delegate
            {
                abilityTab.Value.image.sprite = SpriteLoader.loadSprite("g_tab_ability_button01");
            }).AddTo(base.gameObject);
            // FirstOrDefault ends the chain after the first EvolveStart completes and
            // RepeatUntilDestroy resubscribes, so the button keeps responding until this object is
            // destroyed.
            EvolveButton.OnClickAsObservable().SelectMany((Unit _) => EvolveStart()).FirstOrDefault()
                .RepeatUntilDestroy(this)
                .Subscribe()
                .AddTo(base.gameObject);
            // Screen initialisation waits for all guardian, cell and star setup to finish.
            yield return Observable.FromCoroutine(() => setGuardianInfo()).StartAsCoroutine();
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        public IEnumerator setGuardianInfo(){

			// An EvoID of zero means there is nothing to evolve into, so the screen backs out
			// immediately.
			if(gInfo.EvoID == 0)
			{
				SingletonBase<ScreenManager>.Instance.OnBackPressed();
				yield break;
			}
			var gEvolvedInfo = new PlayerGuardianInfo(gInfo.gd, gInfo.EvoID);
			// One flag per evolved ability, true when the current guardian lacks it, so the views
			// can mark newly gained abilities.
			var newAbilitys = gEvolvedInfo.newAbility.Select(abi => !gInfo.newAbility.Contains(abi)).ToList();
			guardianSet.SetDataAsync(gInfo).Subscribe().AddTo(base.gameObject);
			StatusView.SetData(gEvolvedInfo, newAbilitys.ToArray());
			AbilityView.SetData(gEvolvedInfo, newAbilitys.ToArray());

			orbCells = Cells.Children().OfComponent<EvoOrbCell>().ToList();
			// The Select is deferred, so these lambdas and their isEvolved updates run only when
			// WhenAll consumes the sequence, which finishes before EvolveCheck.
			var task = orbCells.Indexed().Select(item => {
                // MaterialsID and MaterialsNum are read by cell index, so both need at least as
                // many entries as there are cells; an id of zero hides the cell.
                var id = gInfo.MaterialsID[item.Index];
                if (id == 0)
                {
                    item.Element.gameObject.SetActive(false);
                    return Observable.ReturnUnit();
                }
                var num = gInfo.MaterialsNum[item.Index];
		        // limit is the num of the first item_guardian row with this id, or the default
		        // when none matches; for example num 3 against limit 2 clears isEvolved.
		        var limit = DATAPOOL.ROOT.item_guardian.Where(x=> x.id == id).Select(x => x.num).FirstOrDefault();
                if(num > limit){
                    isEvolved = false;
                }
                return item.Element.SetDataAsync(id, num, limit);
            });

			for (var i = 0; i < gEvolvedInfo.Rarity; i++)
			{
				// Unity.Linq's Add puts a copy of resStar under Raritys, so rarity 4 adds four
				// stars.
				Raritys.Add(resStar);
			}
		    yield return Observable.WhenAll(task).StartAsCoroutine();
			EvolveCheck();
        }

        IEnumerator EvolveStart()
        {
            // Passes the current guardian to the next screen without waiting for the transition;
            // the one-frame yield lets this coroutine emit so the click chain completes.
            ScreenManager.Instance.SetNextScreen(42, gInfo).StartAsCoroutine();
            yield return null;
        }

		private void EvolveCheck(){
			if(orbCells.All(x=>x.isFull)){
				Message.sprite = SpriteLoader.loadSprite("g_label_materialshortage");
				EvolveButton.enabled = false;
			}
			Message.gameObject.SetActive(false);
			EvolveButton.enabled = true;
			// If any material slot's num exceeded its limit, the shortage label is shown and the
			// button disabled; otherwise the label stays hidden and the button enabled.
			if(!isEvolved){
				Message.gameObject.SetActive(true);
				Message.sprite = SpriteLoader.loadSprite("g_label_materialshortage");
				EvolveButton.enabled = false;
			}
		}
	}
}
