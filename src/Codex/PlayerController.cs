/*
 * Drives one guardian's panel in the battle UI by binding a network guardian to HP, SP and MP
 * gauges, buff icons and name text, and by sliding the panel between a raised and a lowered state.
 * Start subscribes to the battle player's item-drop stream and sends each drop, by item method, to
 * the SP, HP or MP display. It also forwards the HP gauge's guardian state to the 3D controller.
 * Other callers push damage, heal, buff and seal effects through public methods that clone text
 * prefabs under this object or hand the values to the gauges. The item filters and the HP math
 * read PlayerGuardian, so a guardian should be assigned with SetPlayerGuardian before drops
 * arrive.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Datapool;
using Cute;
using Unity.Linq;
using Datapool.Staticdata;
using SampleClassLibrary;
using CodexProtocol;
using Codex;

namespace Codex{
	/// <summary>
	/// Whether the panel is raised is not stored in a field; IsUp reads it from whether BackFrame's
	/// Image is enabled.
	/// </summary>
	public class PlayerController : Object2D
	{
		[SerializeField] private GameObject BackFrame;
		[SerializeField] private GameObject FrontFrame;
		[SerializeField] private HPGaugeController hpGauge;
		[SerializeField] private LBGaugeController spGauge;
		[SerializeField] private Text Name;
		[SerializeField] private Image Element;
		[SerializeField] private RectTransform WhiteEffect;
		[SerializeField] private Image SelectEffect;
		[SerializeField] private Image ThinkingImage;
		[SerializeField] private Image SelectImage;
		[SerializeField] private GameObject healTextRes;
		[SerializeField] private GameObject buffTextRes;
		[SerializeField] private PlayerMpController playerMp;
		[SerializeField] private BuffIconController buffIconController;
		[SerializeField] private PlayerGuardian_Net playerGuardian;
        [SerializeField]GameObject enemyToPlayerTargetMarkRes;
        [SerializeField] GameObject guardianDetailRes;
		[SerializeField] GameObject playerDamageTextRes;

		public PlayerController()
		{
		}

		/// <summary>
		/// Assigning also pushes value.sp into the SP gauge, so the value must be non-null.
		/// </summary>
		public PlayerGuardian_Net PlayerGuardian{
			get{
				return playerGuardian;
			}
			set{
				playerGuardian = value;
				SetNewSP (playerGuardian.sp);
			}
		}

		/// <summary>
		/// Times in seconds for GenerateSpecialActionTargetingFx: the fade-in length, which is also
		/// the start delay of the move and rotate, the length of the move and rotate, and the delay
		/// before the final scale-out.
		/// </summary>
		public static readonly float SpecialActionTargetingDuration = 1.25f;
		public static readonly float SpecialActionTargetingStartDelay = 0.2f;
		public static readonly float SpecialActionTargetingScaleDuration = 0.4f;

		/// <summary>
		/// Local Y targets for BackFrame and Name: UpAnimation moves them to the UP values and
		/// DownAnimation moves them back to NORMAL, and each pair differs by 40 units.
		/// </summary>
		readonly float BACK_ANIME_NORMAL = 49.3f;
		readonly float BACK_ANIME_UP = 89.3f;
		readonly float NAME_ANIME_NORMAL = 134.1f;
		readonly float NAME_ANIME_UP = 174.1f;
		/// <summary>
		/// Looping flash started by ShowTargetMark(true), kept so HideTargetMark can cancel it by
		/// id.
		/// </summary>
		LTDescr flashTween;

		/// <summary>
		/// Awakes this instance.
		/// </summary>
		protected override void Awake()
		{
			ThinkingImage.enabled = false;
			// Adds the event trigger up front; OnPointerClickAsObservable calls SafeAddComponent
			// again for the same trigger type.
			gameObject.SafeAddComponent<ObservableEventTrigger>();
		}

		public BuffIconController BuffController(){
			return buffIconController;
		}

		/// <summary>
		/// Coroutine that flies a target marker from enemy slot from's face position to the top
		/// centre of this panel, then enlarges and fades it; it ends only when the scale tween
		/// completes, and that tween destroys the marker.
		/// </summary>
		public IEnumerator GenerateSpecialActionTargetingFx(int from)
		{
			var go = Instantiate(enemyToPlayerTargetMarkRes);
			// worldPositionStays false puts anchoredPosition in the same parent space as this
			// panel's localPosition.
			go.transform.SetParent(transform.parent, false);
			Vector2 fromPos = Battle2DController.GetScreenPosition(from,NullPartsType.Face);
            var markerRectTransform = go.GetComponent<RectTransform>();
			// Half the marker's size times its x scale, with y zeroed, centres it horizontally on
			// the face; for example, sizeDelta (100,80) at scale 0.5 gives offset (25,0).
			Vector2 offset = markerRectTransform.sizeDelta / 2 * markerRectTransform.localScale.x;
			offset.y = 0;
			markerRectTransform.anchoredPosition = fromPos - offset;

			var playerControllerRectTransform = gameObject.GetComponent<RectTransform>();
			Vector2 toPos = playerControllerRectTransform.localPosition;
			// The target is the panel's local position raised by half its height.
			toPos.y += playerControllerRectTransform.sizeDelta.y / 2;

			var easeType = LeanTweenType.easeInOutCubic;
			// The fade-in lasts exactly the start delay, so the move and rotate begin once the
			// marker is fully visible.
			LeanTween.alpha(markerRectTransform, 1.0f, SpecialActionTargetingStartDelay).setFrom(0f);

			LeanTween.rotate(markerRectTransform, 90.0f, SpecialActionTargetingDuration)
				.setEase(easeType).setDelay(SpecialActionTargetingStartDelay);

			var moveTween = LeanTween.move(markerRectTransform, toPos, SpecialActionTargetingDuration);
			moveTween.setEase(easeType);
			moveTween.setDelay(SpecialActionTargetingStartDelay);

			// Only the move is awaited, since the rotate shares its delay and duration and ends
			// with it.
			yield return moveTween.OnCompleteAsync().StartAsCoroutine();

			// The fade-out and scale-up both wait SpecialActionTargetingScaleDuration; the fade
			// takes 0.0385 s and the scale 0.3 s.
			var ui_d = 0.0385f;
			LeanTween.alpha(markerRectTransform, 0.0f, ui_d).setDelay(SpecialActionTargetingScaleDuration);

			var scaleTween = LeanTween.scale(markerRectTransform, new Vector2(10, 10), 0.3f);
			scaleTween.setDelay(SpecialActionTargetingScaleDuration);
			scaleTween.setDestroyOnComplete(true);
			yield return scaleTween.OnCompleteAsync().StartAsCoroutine();
		}

		/// <summary>
		/// Removes the hate target icon.
		/// </summary>
		public void RemoveHateTargetIcon()
		{
			buffIconController.RemoveHateTargetIcon();
		}

		public void CreateHateIcon(){
			buffIconController.CreateHateTargetIcon();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override IEnumerator Start()
		{
			// Drops count only for the local user's guardian or in single battles;
			// Publish().RefCount() lets the three handlers below share one upstream subscription.
			BattlePlayer battlePlayer = BattlePlayer.Instance;

			/// アイテム使用の通知を通知（増加）
			var itemAddStream = battlePlayer.DropItemCollectAsObservable() 
				.Where(x => PlayerGuardian.owner.Equals(DATAPOOL.ROOT.uid) || battlePlayer.battleData.IsSingle)
				.Select(x => new ari<Item, int>(DATAPOOL.ROOT.Item.findById (x.itemId), x.value))
				.Publish().RefCount ();

			// Method 5 adds the drop value straight to the SP gauge.
			itemAddStream.Where (x => x.item.method == 5)
				.Select(x => x.value).Subscribe(addsp => {
					spGauge.AddSp(addsp);
				}).AddTo(gameObject);

			/// HPアイテムの通知
			itemAddStream.Where(x => x.item.method == 6)
				.Select(x => (PlayerGuardian.maxhp * x.value) / 100 ).Subscribe(addhp => {
					// Method 6 treats the value as a percentage of max HP with integer division;
					// for example, maxhp 1234 and value 30 heal 370.
					HealEvent(addhp, false);
				}).AddTo(gameObject);

			/// MPアイテムの通知
			itemAddStream.Where(x => x.item.method == 7)
				.Select(x => x.value).Subscribe(addMp => {
					// Method 7 adds the value to MP unchanged.
					playerMp.AddMp(addMp);
				}).AddTo(gameObject);

			/// 　ガーディアンの状態（HP0かどうか)
			hpGauge.guardianState.Skip(1).Subscribe(guardianState => {
				if(battlePlayer.Controller3D != null){
					battlePlayer.Controller3D.SetGuardianDeadOrAliveState(true, guardianIndex, guardianState);
				}
			}).AddTo(gameObject);

			var longTrigger = gameObject.AddComponent<ObservableLongPointerDownTrigger>();
			// A long press outside tutorials opens the guardian detail dialog; FirstOrDefault ends
			// the chain after the dialog observable's first value, and RepeatUntilDestroy then
			// rearms it for the next press.
			longTrigger.OnLongPointerDownAsObservable().Where(u => !BattlePlayer.Instance.IsTutorial())
			.SelectMany(_ => ScreenManager.Instance.ShowDialog(guardianDetailRes, PlayerGuardian)).FirstOrDefault().RepeatUntilDestroy(this)
				.Subscribe().AddTo(this);
			yield break;
		}

		/// <summary>
		/// Shows the target mark.
		/// </summary>
		public void ShowTargetMark(bool animation)
		{
            SelectEffect.gameObject.SetActive(true);
			// A raised panel gets a select frame 179 high instead of 139, the same 40 difference
			// as the panel's slide.
			if(IsUp()){
				SelectEffect.rectTransform.sizeDelta = new Vector2(198, 179);
			}else{
				SelectEffect.rectTransform.sizeDelta = new Vector2(198, 139);
			}

			if(animation){

				// Every 0.5 s the select image fades from 1 to 0.2 over 0.3 s and is then reset to
				// white; setLoopClamp repeats the delayed call until it is cancelled.
				flashTween = LeanTween.delayedCall(SelectImage.gameObject, 0.5f, () =>{
					LeanTween.alpha(SelectImage.rectTransform, 0.2f, 0.3f).setFrom(1f).setOnComplete(()=>{
						SelectImage.color = Color.white;
					});

				}).setLoopClamp();
			}
		}

		public void HideTargetMark()
		{
			// Does nothing while the mark is hidden; the true argument runs pending completions,
			// so the select image is set back to white.
			if (SelectEffect.gameObject.GetActive())
			{
				if (flashTween != null)
				{
					LeanTween.cancel(flashTween.id);
					flashTween = null;
				}

				LeanTween.cancel(SelectImage.gameObject, true);
                SelectEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ガーディアンが行動可能になった時のエフェクトを再演する
        /// </summary>
        public void PlayEffect()
        {
            var STAGE_WIDTH = 1028;
            {
                // The offset is measured from half of a 1028-wide stage, which is 514 by integer
                // division; a panel at x 700 puts the effect at 186.
                var diff_x = base.transform.localPosition.x - STAGE_WIDTH / 2;
                CodexUtil.SetPositionX(WhiteEffect, diff_x);
            }

            LeanTween.alpha(WhiteEffect, 1f, 0.3f).setEase(LeanTweenType.easeInOutExpo);

            // The effect fades in while growing to 11x; after the 0.5 s scale it fades out, and
            // its scale is reset to 1 so the next play starts from the same size.
            LeanTween.scale(WhiteEffect, new Vector3(11, 11, 0), 0.5f).setEase(LeanTweenType.easeInQuint).setOnComplete(() => {
				LeanTween.alpha(WhiteEffect, 0, 0.5f)
					.setEase(LeanTweenType.easeInQuint)
					.setOnComplete(()=>{
						CodexUtil.SetScale(WhiteEffect, new Vector3(1, 1, 1));
					});
            });
        }


		public void SetPlayerGuardian (PlayerGuardian_Net guardian)
		{
			PlayerGuardian = guardian;
			Name.text = guardian.name;
            SetMp(guardian.mp);
            hpGauge.Initialize(guardian.maxhp, guardian.hp);
			// The property setter has already pushed guardian.sp; the gauge then gets its max, and
			// its value is set to 0 without animation.
			spGauge.SetMaxSp (guardian.maxsp);
			spGauge.SetSPValue (0, 0, false);

			Element.sprite = guardian.SD_Guardian.elementSprite();
		}

		public void SetMp(int mp){
			playerMp.SetMp(mp);
		}

		public void SetDamage(jalraren.battle.v20150427.JALRARENTimeLine t){
			// The damage text prefab is cloned under this object and given the timeline entry and
			// the current guardian.
			var tec = gameObject.Add(playerDamageTextRes, TransformCloneType.KeepOriginal).GetComponent<DamageTextController> ();
			tec.CreateDamageText (t, PlayerGuardian);

		}

		/// <summary>
		/// Sets the new SP.
		/// </summary>
		/// <param name="newSP">New SP.</param>
		public void SetNewSP(int newSP, bool isCritical = false){
			spGauge.SetNewSp (newSP, isCritical);
		}

		/// <summary>
		/// Sets the new hp.
		/// </summary>
		/// <param name="newHp">New hp.</param>
		public void SetNewHp(int newHp){
			hpGauge.SetAfterHp (newHp);
		}
		/// <summary>
		/// Sets the hp up.
		/// </summary>
		/// <param name="before">Before.</param>
		/// <param name="after">After.</param>
		public void HP_UP(int before, int after){
			hpGauge.SetHpUp (before, after);
		}

		public void HP_DOWN(int before, int after){
			hpGauge.SetHpDown (before, after);
		}

		/// <summary>
		/// Attack the mp-Damage.
		/// </summary>
		/// <param name="mpDamageRes">Mp damage res.</param>
		/// <param name="t">Time line.</param>
		public void MpDamage(GameObject mpDamageRes, jalraren.battle.v20150427.JALRARENTimeLine t){
			var tec = gameObject.Add(mpDamageRes, TransformCloneType.KeepOriginal).GetComponent<MpDamageText> ();
			// Only the timeline's what value is shown as MP damage.
			tec.SetMpDamage(t.what);
		}

		/// <summary>
		/// 同時効果をテキストで表示する
		/// </summary>
		/// <param name="ability">Ability.</param>
		public void AppendText(Ability ability){
			// The clone is moved to the panel's parent, keeping its world position, and made the
			// last sibling so it draws above the sibling panels.
			var copy = gameObject.Add (buffTextRes, TransformCloneType.KeepOriginal);
			var parent = gameObject.Parent ();
			copy.transform.SetParent (parent.transform, true);
			copy.transform.SetAsLastSibling ();
			var texture = copy.GetComponent<Image>();

			// A non-zero proc selects the abnormality sprite, and zero selects the buff sprite.
			if (ability.proc != 0) {
				texture.sprite = ability.AbnormalityTextSprite();
			} else {
				texture.sprite = ability.BuffTextSprite();
			}
		}

		public void AbilityResistedEffect(int param_id){
			var copy = gameObject.Add (buffTextRes, TransformCloneType.KeepOriginal);
			var parent = gameObject.Parent ();
			copy.transform.SetParent (parent.transform, true);
			copy.transform.SetAsLastSibling ();
			var texture = copy.GetComponent<Image>();

			// Ids 0 and -1 leave the clone with its prefab sprite.
			if (param_id != 0 && param_id != -1) {
				texture.sprite = SpriteLoader.loadSprite("battle_state_moji" + param_id);
			} 
		}

		public void AppendMpUseZero(){
			// Unlike AppendText, this clone stays under this object.
			var copy = gameObject.Add (buffTextRes, TransformCloneType.KeepOriginal);
			var texture = copy.GetComponent<Image>();
			texture.sprite = SpriteLoader.loadSprite("battle_state_moji16");
		}

		/// <summary>
		/// 状態異常を付与する
		/// </summary>
		/// <param name="ability">Ability.</param>
		public void AddIcon(Ability ability){
			buffIconController.AddIcon (ability, true);
		}

		/// <summary>
		/// Procs 400, 401 and 402 seal the SP, MP and HP gauge respectively, and other procs do
		/// nothing; RemoveIcon undoes this.
		/// </summary>
		public void SearedCheck(Ability ability){
			if(ability.proc == 400){
				spGauge.SealedMark();
			}

			if(ability.proc == 401){
				playerMp.SealedMark();
			}

			if(ability.proc == 402){
				hpGauge.SealedMark();
			}
		}

		/// <summary>
		/// 付与されている能力を引っ込める
		/// </summary>
		public void RemoveAll(){
			buffIconController.RemoveAll ();
		}

		public void RemoveIcon(int ability){
			buffIconController.RemoveIcon (ability);

			// The icon is removed first in every case, then the ability is looked up again to
			// clear any seal mark that SearedCheck set.
			var tempAbility = DATAPOOL.ROOT.Ability.findById (ability);
			if(tempAbility.proc == 400){
				spGauge.SealedMarkDisable();
			}

			if (tempAbility.proc == 401) {
				playerMp.SealedMarkDisable ();
			}

			if (tempAbility.proc == 402) {
				hpGauge.SealedMarkDisable ();
			}
		}

		public void HealEvent(int value, bool isCritical){
			var ht = gameObject.Add (healTextRes, TransformCloneType.KeepOriginal).GetComponent<HealText> ();
			ht.Heal (value, isCritical);
		}

		/// <summary>
		/// Sets the name of the nameplate.
		/// </summary>
		/// <param name="nameplate">Nameplate.</param>
		public void SetNamePlate (string nameplate)
		{
			Name.text = nameplate;
		}

		public void SetCurrentState(jalraren.battle.v20150427.SingleTurnbattleLogs.currentGuardianState gdata){
			// Applies the snapshot in the order HP, name, SP, MP; HP jumps through SetAfterHp
			// instead of the animated up or down calls.
			SetHpHeal(gdata.hp);
			SetNamePlate(gdata.nameplate);
			SetNewSP (gdata.sp);
			SetMp(gdata.mp);
		}
		public void SetHpHeal(int afterHp){
			hpGauge.SetAfterHp (afterHp);
		}

		public void SetHpHeal(int fromHp, int toHp){
			// This overload animates the rise from fromHp to toHp.
			hpGauge.SetHpUp (fromHp, toHp);
		}

		public void SetSpGuage(int fromSp, int toSp){
			spGauge.SetSPValue (fromSp, toSp, false);
		}
		/// <summary>
		/// Ups this instance.
		/// </summary>
		bool IsUp(){
			// UpAnimation enables this image and DownAnimation's completion disables it.
			return BackFrame.GetComponent<Image> ().enabled;
		}

		public void ThinkingImageDisable(){
			ThinkingImage.enabled = false;
		}

		/// <summary>
		/// Slot index sent to the 3D controller for turn state and dead-or-alive state.
		/// </summary>
		public int guardianIndex = 1;

		public void AbLastStand(int ability){
			throw new Exception ("AbLastStand is not implemented " + ability);
		}
		/// <summary>
		/// Ups the animation.
		/// </summary>
		public void UpAnimation(){

			// The frames are swapped before BackFrame and Name slide up 40 units in 0.2 s, and the
			// thinking image shows when it is not this guardian's own turn.
			BackFrame.GetComponent<Image> ().enabled = true;
			BackFrame.GetComponentInChildren<RawImage>().enabled = true;
			BattlePlayer.Instance.Controller3D.SetPlayerGuardianTurn (guardianIndex, true);
			FrontFrame.SetActive(false);
			LeanTween.moveLocalY(BackFrame, BACK_ANIME_UP, 0.2f).setEase(LeanTweenType.easeOutCubic);
			LeanTween.moveLocalY (Name.gameObject, NAME_ANIME_UP, 0.2f).setEase (LeanTweenType.easeOutCubic);
			if (!PlayerGuardian.IsMineTurn) {
				ThinkingImage.enabled = true;
			}
		}

		/// <summary>
		/// Downs the animation.
		/// </summary>
		public void DownAnimation(){
			// Skips when BackFrame sits no more than 5 units above the normal Y, so a lowered
			// panel does not re-run the frame swap.
			if (BackFrame.transform.localPosition.y <= BACK_ANIME_NORMAL + 5f)
				return;
			// The frames swap back and the 3D turn flag clears only once the slide finishes.
			LeanTween.moveLocalY(BackFrame, BACK_ANIME_NORMAL, 0.2f).setEase(LeanTweenType.easeOutCubic).setOnComplete((object _)=>{
				BackFrame.GetComponent<Image> ().enabled = false;
				BackFrame.GetComponentInChildren<RawImage>().enabled = false;
				FrontFrame.SetActive(true);
				BattlePlayer.Instance.Controller3D.SetPlayerGuardianTurn (guardianIndex, false);
			});

			LeanTween.moveLocalY (Name.gameObject, NAME_ANIME_NORMAL, 0.2f).setEase (LeanTweenType.easeOutCubic);
		}

		public void ShowGoodJob(int rpcId){
			// The chat window is placed under BackFrame's ChatShowPos child and shows the
			// guardian's message at index rpcId.
			var chat = BackFrame.Child ("ChatShowPos").Add (chatWindowRes, TransformCloneType.KeepOriginal).GetComponent<ChatWindow> ();
			chat.Message = PlayerGuardian.rpcmsg[rpcId];
		}

		[SerializeField] GameObject chatWindowRes;
		/// <summary>
		/// Plaies the sp effect.
		/// </summary>
		public void PlaySpEffect(Vector3 buttonPos){
			spGauge.PlayEffect (buttonPos);
		}

		public void StopSpEffect(){
			spGauge.StopEffect ();
		}

		public IObservable<Unit> OnPointerClickAsObservable()
		{
			// Adds the trigger only when none exists, then maps each click to Unit.
			var t = gameObject.SafeAddComponent<ObservableEventTrigger>();
			return t.OnPointerClickAsObservable().AsUnitObservable();
		}
	}
}
