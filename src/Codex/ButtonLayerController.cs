/*
 * Drives the battle command layer of skill buttons. MakeActionView stores the acting guardian and
 * player view, runs MakeActionButtons, slides the layer in and emits the guardian's AI value.
 * Start wires the retract toggle and subscribes to BattlePlayer streams: enter and exit events
 * reach skillButtons by index, and each received selection runs ClickRPC, which plays out the
 * chosen button while touchIgnoreView stays enabled. The cancel path hides the cancel button and
 * rebuilds the buttons from the cached abilities. Normal and AI attacks pick a button index and
 * send it through BattlePlayer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using System;
using Unity.Linq;
using System.Linq;
using Datapool.Staticdata;
using jalraren.battle.v20150427;

namespace Codex{
	

	public partial class ButtonLayerController : MonoBehaviour
	{

		[SerializeField]UnityEngine.GameObject skillButtonRes;
		[SerializeField]UnityEngine.GameObject disableSkillButtonRes;
		[SerializeField]UnityEngine.GameObject spSkillButtonRes;
		[SerializeField]UnityEngine.GameObject awakedSkillButtonRes;

		[SerializeField]SkillCancelButton cancelButton;
		[SerializeField]UnityEngine.GameObject cancelView;
		[SerializeField]MpEnergyController mpEnergyController;

		[SerializeField]TimerLogic limitTimer;

		[SerializeField]UnityEngine.GameObject TurnPlayer;
		[SerializeField]Text turnPlayerNameText;
		PlayerController playerViewController;
		PlayerGuardian_Net guardian;

		[SerializeField]ButtonLayerAnim layerAnim;
		/// <summary>
		/// Assigned in Start from TurnPlayer's Button, so it is null before Start runs.
		/// </summary>
		[NonSerialized]public Button retractButton;
		[SerializeField]Image touchIgnoreView;
		/// <summary>
		/// Abilities from the last MakeActionView call; CancelButtonSelected rebuilds the buttons
		/// from this array, so a cancel needs MakeActionView to have run first.
		/// </summary>
		abilityAwake[] cacheAbilityAwake;
		/// <summary>
		/// Index 0 is shown after the layer opens and index 1 after it retracts. Start loads a
		/// default pair and MakeActionView replaces it in multiplayer.
		/// </summary>
		List<UnityEngine.Sprite> retractSprites = new List<UnityEngine.Sprite>();
		/// <summary>
		/// Read by index in the enter and exit handlers and in GetSkillButtonController;
		/// ClearSkillButtons destroys their objects and empties it.
		/// </summary>
		List<SkillButtonController> skillButtons = new List<SkillButtonController>();

		[SerializeField]Image yourTurnView;
		bool playStart = false;

		public void EnableTouchIgnoreView(bool enabled){
			touchIgnoreView.enabled = enabled;
		}
			
		
		void Start()
		{
			playStart = true;
			retractSprites.Add(SpriteLoader.loadSprite("battle_command_name0"));
			retractSprites.Add(SpriteLoader.loadSprite("battle_command_name1"));
			retractButton = TurnPlayer.GetComponent<Button>();
			// The button's name doubles as the open or closed flag: any name but "a" counts as
			// open, so a click retracts the layer and sets "a", and the next click reopens it and
			// sets "b". Clicks are ignored during the tutorial.
			retractButton
				.OnClickAsObservable()
				.Where(u=>!BattlePlayer.Instance.IsTutorial())
				.Subscribe(_=>{
					if(!retractButton.name.Equals("a")){
						retractButton.name = "a";
						layerAnim.BigCancelView();
						// The sprite changes only after the animation emits, so it matches the
						// finished state.
						layerAnim.CloseViewWithRetractAsync().Subscribe(x=>{
							retractButton.GetComponent<Image>().sprite = retractSprites[1];			
						}).AddTo(this);
					}else{
						retractButton.name = "b";
						layerAnim.SmallCancelView();
						layerAnim.OpenViewWithRetractAsync().Subscribe(x=>{
							retractButton.GetComponent<Image>().sprite = retractSprites[0];			
						}).AddTo(this);
					}
				}).AddTo(this);


			var b = BattlePlayer.Instance;
			// Each received selection runs ClickRPC with the tuple's second item as the owner;
			// SelectMany lets these coroutines overlap.
			b.ReceiveSelectButtonAsObservable()
				.SelectMany(tuple=>{
					return Observable
						.FromCoroutine(()=>ClickRPC(tuple.Item2));
				})
				.Subscribe(_=>{

				}).AddTo(gameObject);

			// Drops indexes at or past the button count, so with three buttons an index of 3 is
			// ignored and never throws.
			b.OnEnterButtonAsObservable()
				.Where(btnEvent=>btnEvent.index < skillButtons.Count)
				.Subscribe(btnEvent=>{
					skillButtons[btnEvent.index].PointerEnter(btnEvent.force);
				}).AddTo(this);

			b.OnExitAsObservable()
				.Where(index=>index < skillButtons.Count)
				.Subscribe(index=>{
					skillButtons[index].PointerExit();
				}).AddTo(this);

			b.UpdatePlayerAfterAsObservable()
				.Subscribe(afterInfo=>{
					// Maps the new turn order to owner ids and shows the name at currentIndex; for
					// example, owners [p1, p2] with currentIndex 1 show p2's name.
					var after = afterInfo.after.Select(x=>x.owner).ToArray();
					var playerInfo = PhotonManager.PlayerInfoDictionary();
					var currentPlayerInfo = playerInfo[after[afterInfo.currentIndex]];

					turnPlayerNameText.text = currentPlayerInfo.name;
				}).AddTo(this);
		}



		/// <summary>
		/// With no selected child button it disables touchIgnoreView and ends. Otherwise it keeps
		/// touch blocked, reopens the layer and clears highlights. Only when owner equals the
		/// DATAPOOL root uid does it run SelectAction, which then either shows the cancel button or
		/// stops the timer.
		/// </summary>
		public IEnumerator ClickRPC(string owner){
			var controllers = gameObject.Children().OfComponent<SkillButtonController>();
			// The query is lazy, so each Count, First and Skip below reads Selected again.
			var list = controllers.Where(x=>x.Selected);

			if(list.Count() == 0){
				CodexUtil.DLog("使えるボタンない");
				touchIgnoreView.enabled = false;
				yield break;
			}else{
				touchIgnoreView.enabled = true;
			}


			layerAnim.OpenViewWithRetractAsync().Subscribe().AddTo(this);
			foreach(var ctr in controllers)
			{
				ctr.HilightDisable();
			}

			var selectButton = list.First();

			CodexUtil.DLog("DATAPOOL ROOT uid = " + DATAPOOL.ROOT.uid +  ", owner = " + owner);
			if(DATAPOOL.ROOT.uid.Equals(owner)){
				selectButton.SelectAction((enableCancel)=>{
					if(enableCancel){
						cancelButton.ShowButton();	
					}else{
						BattlePlayer.Instance.StopTimer();	
					}
				});
			}

			selectButton.DisableButton();
			selectButton.enableUserEvent = false;
			if (selectButton.IsSpecialAbility())
				playerViewController.PlayEffect();

			// 選ばれたボタン以外のボタンの表示の修正.
			foreach (var remain in list.Skip(1))
				remain.PointerExit();

			var notSelectButtons = controllers.Where(x=>!x.Selected);

			// Scales effect durations by speed; if timeScale is twice TIME_SCALSE_X1, the rate is
			// 2 and the 0.2 s slide becomes 0.4 s.
			float effectTimeRate = Time.timeScale / SpeedChangeButton.TIME_SCALSE_X1;

			foreach (var btn in notSelectButtons)
				btn.NotSelect(effectTimeRate);

			RectTransform retractRect = retractButton.image.rectTransform;
			RectTransform limitTimerRect = limitTimer.GetComponent<Image>().rectTransform;
			// Moves the retract button right by its own width plus the timer's width.
			LTDescr moveTween = LeanTween.move(retractRect, new Vector2(retractRect.anchoredPosition.x + retractRect.sizeDelta.x + limitTimerRect.sizeDelta.x, retractRect.anchoredPosition.y), 0.2f * effectTimeRate);
			moveTween.setEase(LeanTweenType.easeInOutQuart);

			// 一番目のボタンの演出
			yield return Observable.FromCoroutine(()=>selectButton.SelectEffect(this, effectTimeRate)).StartAsCoroutine();
		}


		public void BeforeExecutionDoTimeline()
		{
			cancelButton.HideButton()
				.Subscribe()
				.AddTo(this);
		}

		/// <summary>
		/// With no cancel button shown, it completes at once. Otherwise it hides the button,
		/// destroys the current buttons, rebuilds them from cacheAbilityAwake and re-enables touch
		/// once that is done.
		/// </summary>
		public IObservable<Unit> CancelButtonSelected()
		{
			if(!cancelButton.IsShow){
				return Observable.ReturnUnit();
			}
			cancelButton.HideButton()
				.Subscribe()
				.AddTo(this);				
			return Observable
				.FromCoroutine(ClearSkillButtons)
				.SelectMany(MakeActionButtons(cacheAbilityAwake))
				.ForEachAsync(_=>{
					touchIgnoreView.enabled = false;
				});
		}

		/// <summary>
		/// Sets up a turn. It records the guardian and player view that IsMyTurn, the attack
		/// senders and ClickRPC rely on, and syncs MP. The returned stream builds the buttons,
		/// waits for the slide-in, then emits the guardian's AI value 0.3 s later. Touch stays
		/// blocked until CanButtonClick or the cancel path.
		/// </summary>
		public IObservable<int> MakeActionView(abilityAwake[] abilityAwake, PlayerController player, PlayerGuardian_Net g) {
			guardian = g;
			playerViewController = player;

			mpEnergyController.SetCurrentMp((int)guardian.mp, guardian.IsSealMP);
			cacheAbilityAwake = abilityAwake;

			//自分を表示に

			turnPlayerNameText.text = guardian.name;

			// Multiplayer only: on the local guardian's turn the alternate sprite set is used and
			// yourTurnView is shown; single play keeps the pair loaded in Start.
			if(!BattlePlayer.Instance.battleData.IsSingle){
				Image img = TurnPlayer.GetComponent<Image>();
				retractSprites.Clear();
				if (guardian.IsMineTurn)
				{
					img.sprite = SpriteLoader.loadSprite("battle_command_name0a");
					retractSprites.Add(SpriteLoader.loadSprite("battle_command_name0a"));
					retractSprites.Add(SpriteLoader.loadSprite("battle_command_name1a"));
					yourTurnView.enabled = true;
				}
				else
				{
					img.sprite = SpriteLoader.loadSprite("battle_command_name0");
					retractSprites.Add(SpriteLoader.loadSprite("battle_command_name0"));
					retractSprites.Add(SpriteLoader.loadSprite("battle_command_name1"));
					yourTurnView.enabled = false;
				}
			}
			gameObject.SetActive(true);
			touchIgnoreView.enabled = true;
			// Reads aiReactiveP only when the slide emits, not when this line runs.
			var slideStream = layerAnim.SlideIn()
				.Select(x=>guardian.aiReactiveP.Value);

			return Observable.FromCoroutine(()=>MakeActionButtons(abilityAwake))
				.SelectMany(_=>slideStream)
				.Delay(TimeSpan.FromSeconds(0.3));
		}


		/// <summary>
		/// Yields one frame after Destroy so Unity finishes removing the objects before new buttons
		/// are built.
		/// </summary>
		IEnumerator ClearSkillButtons()
		{
			skillButtons
				.Select(s=>s.gameObject)
				.Destroy();

			skillButtons.Clear();
			yield return null;
		}

		public bool IsMyTurn(){
			return guardian.IsMineTurn;
		}


		/// <summary>
		/// Runs the cancel path first, then sends the first button flagged IsNormalAttack as both
		/// an enter and a select; if no such button exists, index 0 and id 0 are sent.
		/// </summary>
		public void SendNormalAttack()
		{	

			CodexUtil.DLog("SendNormalAttack " + guardian.IsMineTurn + ", master = " + PhotonManager.IsMasterClient);
			CancelButtonSelected()
				.Delay(TimeSpan.FromMilliseconds(0.1))
				.Subscribe(_=>{

					int normalIndex = 0;
					int normaId = 0;
					foreach(var skill in skillButtons)
					{
						if(skill.IsNormalAttack){
							normalIndex = skill.buttonIndex;
							normaId = skill.CurrentAbility.ID;
							break;
						}
					}
					BattlePlayer.Instance.SendOnEnterButton(normalIndex, normaId, true); 
					BattlePlayer.Instance.SendSelectButtonIndex(normalIndex);
				}).AddTo(this);					
		}

		public void CanButtonClick(){
			touchIgnoreView.enabled = false;
		}

		/// <summary>
		/// Replays an AI decision: it blocks touch, finds the button matching ability_id (index 0
		/// if none matches), sets both targets, then sends an unforced enter and a select.
		/// </summary>
		public void SendAIAttack(SingleTurnbattleLogs.GuardianAI guardianAI)
		{
			CodexUtil.DLog("guardian ai " + CodexUtil.DebugToJson(guardianAI));			
			touchIgnoreView.enabled = true;
			int currentIndex = 0;
			foreach(var skill in skillButtons)
			{
				if(skill.CompareAbilityId(guardianAI.ability_id))
				{
					currentIndex = skill.buttonIndex;
					break;
				}
			}
			BattlePlayer.Instance.ChangeEnemyTarget(guardianAI.enemy_index);
			BattlePlayer.Instance.ChangePlayerTarget(guardianAI.friend_index);
			BattlePlayer.Instance.SendOnEnterButton(currentIndex, guardianAI.ability_id, false);
			BattlePlayer.Instance.SendSelectButtonIndex(currentIndex);
		}

		/// <summary>
		/// Returns null for out-of-range indexes such as -1 or Count.
		/// </summary>
		public SkillButtonController GetSkillButtonController(int index)
		{
			if(index < 0 || index >= skillButtons.Count ){
				return null;
			}
			return skillButtons[index];
		}

		public int GetSkillButtonNum()
		{
			return skillButtons.Count;
		}

	}

}
