/*
 * Confirmation dialog for a coin-paid stamina refill. Before the screen initializes, it fills in
 * the player's coin balance, the coin cost from shop sell entry 11, and a localized message built
 * from that cost and the maximum stamina. A caller awaits the choice through OnClickResult: the
 * first click on either button closes the dialog and emits "OK" or "Cancel".
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Codex.shop;
using UnityEngine.UI;

namespace Codex
{
	public class StaminaHealDialog : ScreenBase
	{
		[SerializeField]
		private Button DecideButton;
		[SerializeField]
		private Button CancelButton;
		[SerializeField]
		private Text HaveNum;
		[SerializeField]
		private Text UseNum;
		[SerializeField]
		private Text HaveSufix;
		[SerializeField]
		private Text UseSufix;
		[SerializeField]
		private Text Message;

		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{

			// coin_use from this entry is used twice: as the cost text and as an argument to the
			// message.
			var coinData = ShopExtensions.getShop_sell (11);
			HaveNum.text = UserData.Coin ().ToString ();
			UseNum.text = coinData.coin_use.ToString ();
			Message.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.SHOP_DIALOG_M_01, coinData.coin_use,SingletonBase<StaminaManager>.Instance.MaxStamina);

			//海外側でオフセット適応
			if (!ApplicationManager.IsJpApp) {
				// Both unit suffix labels are cleared so only the bare numbers show.
				HaveSufix.text = UseSufix.text = string.Empty;
			}
			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();

		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public IObservable<string> OnClickResult ()
		{
			// The two streams are merged, so the caller receives whichever answer arrives first.
			return Observable.Merge (
				DecideButton.OnClickAsObservableOnce().Do(_ => {
					SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				} ).Select(_ => "OK"),
				CancelButton.OnClickAsObservableOnce().Do(_ => {
					SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				} ).Select(_ => "Cancel"));
		}
	}
}
