/*
 * Drives the shop screen. It shows the coin balance and a stamina panel that refreshes every
 * second, and it routes the coin, stamina, guardian box and gear box buttons into their purchase
 * or extension flows. BeforeInitializeScreen waits for a user info refresh before the first coin
 * readout, wires the timer swap toggle and starts the one-second stamina timer. InitializeScreen
 * then subscribes the shop buttons. All four buttons share one click guard, and each subscription
 * is tied to this component through AddTo.
 */
using System;
using System.Collections;
using Datapool;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Codex;
using Codex.Battle;
using Codex.User;
using UniRx.Triggers;

namespace Codex.shop
{
	public class ShopScreen : ScreenBase
	{
		[SerializeField]
		private Button CoinButton;
		[SerializeField]
		private Button StaminaButton;
		[SerializeField]
		private Button BoxButton;
		[SerializeField]
		private Button GearButton;
		[SerializeField]
		private Button SettleButton;
		[SerializeField]
		private Button TransButton;
		[SerializeField]
		private Button CoinDetailButton;

		[SerializeField]
		private Text CoinNumText;

		[SerializeField]
		private GameObject AgeCheckDialog;
		[SerializeField]
		private GameObject CoinDetailDialog;
		[SerializeField]
		private GameObject BoxAddCheckDialog;
		[SerializeField]
		private GameObject GearBoxAddCheckDialog;


		[SerializeField]
		private Text MaxStamina;
		[SerializeField]
		private Text CurrentStamina;
		[SerializeField]
		private Image StaminaBar;
		[SerializeField]
		private Text NextStaminaTime;
		[SerializeField]
		private Text AllStaminaTime;
		[SerializeField]
		private GameObject AtNext;
		[SerializeField]
		private GameObject AtFull;
		[SerializeField]
		private Button StaminaTimeSwap;

		/// <summary>
		/// StaminaUpdate sets this each tick; while it is true the timer swap button does nothing.
		/// </summary>
		bool isStaminaFull;
		/// <summary>
		/// The swap button flips this flag: false shows the next-point timer (AtNext) and true
		/// shows the time-to-full timer (AtFull).
		/// </summary>
		bool isNextStamina = false;

		[SerializeField]
		private GameObject lawDialog;

		[SerializeField]
		private GameObject badgeOriginal;

		/// <summary>
		/// Shared by the four shop buttons: it is set when a flow starts and cleared one Update
		/// frame later, so further clicks in that frame are ignored.
		/// </summary>
		bool isClickButton = false;

		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			//海外側でオフセット適応
			if (!ApplicationManager.IsJpApp) {
				uGUIExtensions.SetAnchoredPos (AtNext.GetComponent<RectTransform>(), new Vector2 (-63.04f, -20.5f));
				uGUIExtensions.SetAnchoredPos (AtFull.GetComponent<RectTransform>(), new Vector2 (-63.04f, -20.5f));
			}


			// The coin readout below runs only after this request has finished.
			yield return Observable.StartAsCoroutine (ObservableJRpc.GetBridgeUserInfo (),new CancellationToken());
			isClickButton = false;
			HaveCoinUpdate ();

			StaminaTimeSwap.OnClickAsObservable ()
				.Where (_ => !isStaminaFull)
				.Subscribe (_ => {
					isNextStamina = !isNextStamina;
					AtNext.SetActive (!isNextStamina);
					AtFull.SetActive (isNextStamina);
				})
				.AddTo (this);

			// The next-point timer starts visible only when stamina is below maximum.
			if (DATAPOOL.ROOT.userdata.ap.current < DATAPOOL.ROOT.userdata.ap.maximum) {
				AtNext.SetActive (true);
			}

			// The first tick fires immediately, so the panel is filled before the first full
			// second passes.
			Observable.Timer (TimeSpan.FromSeconds (0), TimeSpan.FromSeconds (1))
				.Subscribe (_ => {
					StaminaUpdate ();
				})
				.AddTo (this);
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		private void HaveCoinUpdate ()
		{
			CoinNumText.text = UserData.Coin ().ToString ();
		}

		private void StaminaUpdate()
		{
			var now = DATAPOOL.ROOT.userdata.ap.current;
			var max = DATAPOOL.ROOT.userdata.ap.maximum;
			MaxStamina.text = "/" + max;
			CurrentStamina.text = now.ToString();
			CodexUtil.SetBarLength(StaminaBar, now, max);
			// Stamina above the cap is shown in green.
			if (now > max) {
				CurrentStamina.color = new Color32 (109, 239, 130, 255);
			}

			ap_column now_datas = DATAPOOL.ROOT.userdata.ap;

			DateTime now_date = TimeUtils.Unix2DateTime (now_datas.timeleft);

			int nextStamina = Math.Max (0, max - now);
			// Time to full is one interval for each missing point after the first, plus timeleft
			// for the point already counting down. For example, with max 50, now 47, interval 300
			// and timeleft 120, the result is 300*2+120 = 720 seconds, shown as 12:00.
			int finishTime = now_datas.interval * (nextStamina - 1) + now_datas.timeleft;
			var min = finishTime / 60;
			var sec = finishTime % 60;
			NextStaminaTime.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, now_date.ToString ("mm:ss"));

			// A value of 0 means stamina is at or above maximum. In that case both timers are
			// hidden and the swap toggle is disabled through isStaminaFull.
			if (nextStamina != 0) {
				isStaminaFull = false;
				AllStaminaTime.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.SHOP_A_09, min.ToString ("D2") + ":" + sec.ToString ("D2"));
			} else {
				isStaminaFull = true;
				AtNext.SetActive (false);
				AtFull.SetActive (false);
				AllStaminaTime.text = now_date.ToString ("mm:ss");
			}
		}

		protected override void InitializeScreen ()
		{
			// Every shop button follows the same pattern: skip the click if the guard is set,
			// start the flow, then clear the guard on the next Update frame.
			CoinButton.OnClickAsObservable ().Subscribe (_ => {
				if (!isClickButton)
				{
					isClickButton = true;
					ShopExtensions.OpenCoinShopScreen(gameObject, setting.screen_key);
					Observable.NextFrame(FrameCountType.Update).StartAsCoroutine(obj => {
						isClickButton = false; });
				}
			}).AddTo (this);

			StaminaButton.OnClickAsObservable ().Subscribe (_ => {
				if (!isClickButton)
				{
					isClickButton = true;
					// HaveCoinUpdate is passed in as a callback so the flow can refresh the coin
					// readout.
					ShopExtensions.StaminaHealSeqence(HaveCoinUpdate, gameObject, setting.screen_key);
					Observable.NextFrame(FrameCountType.Update).StartAsCoroutine(obj => {
						isClickButton = false; });
				}
			}).AddTo (this);

			BoxButton.OnClickAsObservable ().Subscribe (_ => {
				if (!isClickButton)
				{
					isClickButton = true;
					BoxExtensionSeqence(); 
					Observable.NextFrame(FrameCountType.Update).StartAsCoroutine(obj => {
						isClickButton = false; });
				}
			}).AddTo (this);

			GearButton.OnClickAsObservable ().Subscribe (_ => {
				if (!isClickButton)
				{
					isClickButton = true;
					GearBoxExtensionSeqence();
					Observable.NextFrame(FrameCountType.Update).StartAsCoroutine(obj => {
						isClickButton = false; });
				}
			}).AddTo (this);
            // The Settle and Trans buttons are hidden, and no handler is attached to them.
            SettleButton.gameObject.SetActive(false);
            TransButton.gameObject.SetActive(false);

			// Each click opens the coin detail dialog; its result is discarded.
			CoinDetailButton.OnClickAsObservable()
				.SelectMany(_ => ShowDialog(CoinDetailDialog, null, false))
				.Subscribe()
				.AddTo(this);

			// A badge is placed on the coin button only when the shop badge count is nonzero.
			if(CodexUtil.GetBadgeNum(BADGE_TYPE.SHOP) != 0) {
				uGUIExtensions.SetBagde(CoinButton.gameObject, badgeOriginal, new Vector2(54.6f, 74.6f), 0, "Badge");
			}

			base.InitializeScreen ();

		}


		private void ShowSpecifiedCommercialTransactionsLawDialog()
		{
			Observable.FromCoroutine(() => ShowLawDialogCore("dialog_title128", "Text/SpecifiedCommercialTransactionsLaw.txt")).StartAsCoroutine();
		}


		private void ShowActonSettlementDialog()
		{
			Observable.FromCoroutine (() =>
			    ShowLawDialogCore ("dialog_title129", "Text/ActonSettlementDialog.txt")).StartAsCoroutine ();
		}


		/// <summary>
		/// The text asset is loaded from the asset bundle before the dialog opens. If loading
		/// yields nothing, the dialog receives null text with the given title image key.
		/// </summary>
		private IEnumerator ShowLawDialogCore(string titleImage, string textAssetFile)
		{
			TextAsset textAsset = null;
			yield return AssetLoader.fromAB<TextAsset> (textAssetFile)
				.StartAsCoroutine (obj => textAsset = obj);
			string text = null;
			if (textAsset != null) {
				text = textAsset.text;
			}

			var setting = new DialogSetting (titleImage, text);
			SingletonBase<ScreenManager>.Instance.ShowDialog (lawDialog, setting, false).Subscribe ().AddTo(this);
		}


		private void BoxExtensionSeqence()
		{
			// The target guardian capacity is the player's rank gd_max plus 400. If current
			// capacity already equals it, common dialog 8 is shown instead of the extension
			// dialog.
			var wantNum = DatapoolFinderEx.findById(DATAPOOL.ROOT.Playerrank, UserData.data.rank).gd_max + 400;
			var hasNum = DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata);
			if (wantNum != hasNum) {
				SingletonBase<ScreenManager>.Instance.ShowDialog (BoxAddCheckDialog, null, false)
					.SelectMany(go => go.GetComponent<BoxExtensionsDialog>().RequestAsObservable())
					.Subscribe(_ => {
						HaveCoinUpdate ();
					})
					.AddTo(this);
			} else {
				Datapool.Staticdata.Dialogcommon dialog = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon, 8);
				ObservableDialog.Create(dialog)
					.Subscribe(__ => { 
						SingletonBase<ScreenManager>.Instance.CloseDialog(false); 
					})
					.AddTo(this);
			}
		}

		private void GearBoxExtensionSeqence()
		{
			// The gear capacity target is fixed at 500. If capacity already equals it, common
			// dialog 69 is shown instead.
			var wantNum = 500;
			var hasNum = DatapoolExt.GetMaxGearNum(DATAPOOL.ROOT.userdata);
			if (wantNum != hasNum) {
				SingletonBase<ScreenManager>.Instance.ShowDialog (GearBoxAddCheckDialog, null, false)
					.SelectMany(go => go.GetComponent<GearBoxExtensionsDialog>().RequestAsObservable())
					.Subscribe(_ => {
						HaveCoinUpdate ();
					})
					.AddTo(this);
			} else {
				Datapool.Staticdata.Dialogcommon dialog = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon,69);
				ObservableDialog.Create(dialog)
					.Subscribe(__ => { 
						SingletonBase<ScreenManager>.Instance.CloseDialog(false); 
					})
					.AddTo(this);
			}
		}

	}
}
