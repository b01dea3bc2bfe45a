/*
 * Offers to extend guardian box capacity in exchange for coins. It looks up function item 3 and
 * its shop entry, then shows the cost, current capacity, and capacity after the purchase capped at
 * the rank limit plus 400. Buying is possible only when coins cover the cost and capacity is below
 * the cap. A successful purchase opens the result dialog, then emits once on RequestAsObservable
 * and completes. If no shop entry exists, setup stops early and InitializeScreen closes the
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;
using static DatapoolFinderEx;
namespace Codex.shop
{
	public class BoxExtensionsDialog : ScreenBase
	{
		[SerializeField]
		private Text Message;
		[SerializeField]
		private Text BoxText;
		[SerializeField]
		private Text BeforeNumText;
		[SerializeField]
		private Text AfterNumText;
		[SerializeField]
		private Text HaveNum;
		[SerializeField]
		private Text ConsumeNum;
		[SerializeField]
		private Text HaveSufix;
		[SerializeField]
		private Text ConsumeSufix;
		[SerializeField]
		private GameObject ShortageText;
		[SerializeField]
		private GameObject MaxBoxText;
		[SerializeField]
		private Button LeftButton;
		[SerializeField]
		private Button RightButton;
		[SerializeField]
		private GameObject resDialog;

		private bool isError;
		private bool isEnabled;

		/// <summary>
		/// Emits once and then completes, only after a successful purchase.
		/// </summary>
		Subject<Unit> request = new Subject<Unit>();

		public IObservable<Unit> RequestAsObservable( )
		{
			return request.AsObservable( );
		}

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// BoxUpgradeDialog reads the same function item to show the change.
			Datapool.Staticdata.Functionitem sdFunctionItem = ShopExtensions.getFunctionItem(3);
			//を取得
			var sd = ShopExtensions.getShop_sell_ByFunctionId(sdFunctionItem.ID);
			isError = false;
			// Sets isError, which InitializeScreen checks so it can close the dialog.
			if(sd == null)
			{
				isError = true;
				yield break;
			}
			//所持ガーディアン数
			var haveGuardianNum = DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT).Count();
			var itemName = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_84 );//ボックス
			var sdAddNum = sdFunctionItem.value;
			var addNum = sdAddNum;
			var playerRank = UserData.data.rank;
			var playerRankData = DatapoolFinderEx.findById<Datapool.Staticdata.Playerrank , int>(DATAPOOL.ROOT.Playerrank , playerRank);
			var maxNum = playerRankData.gd_max + 400;
			var nowMaxNum = DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata);
			var afterNum = nowMaxNum + sdAddNum;
			// The cap clips the result. For example, gd_max 200 gives a cap of 600; with a current
			// maximum of 590 and a value of 50, afterNum becomes 600.
			if(maxNum < afterNum)
			{
				afterNum = maxNum;
				addNum = maxNum - nowMaxNum;
			}

			//本文
			Message.text = string.Format(TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_86),sd.coin_use, itemName,sdAddNum,maxNum);
			// Shows the unclipped sdAddNum, even when afterNum was capped.
			BoxText.text = string.Format("{0} +{1}",itemName,sdAddNum);
			BeforeNumText.text = string.Format("{0}/{1}",haveGuardianNum,nowMaxNum);
			AfterNumText.text = string.Format("{0}/<color=#EA9C00FF>{1}</color>",haveGuardianNum,afterNum);

			var haveCoint = UserData.Coin();
			HaveNum.text = UserData.Coin().ToString();
			ConsumeNum.text = sd.coin_use.ToString();
			// Non-JP builds clear both coin suffix labels.
			if(!ApplicationManager.IsJpApp)
            {
				HaveSufix.text = string.Empty;
				ConsumeSufix.text = string.Empty;
			}
			isEnabled = false;
			// isEnabled depends only on coins. The cap is checked separately below.
			if(UserData.Coin() >= sd.coin_use )
			{
				isEnabled = true;
			}

			//ボックスの枠が最大
			if( nowMaxNum == maxNum)
			{
				// At the cap the confirm button is disabled. The shortage label appears only below
				// the cap and when coins are short.
				MaxBoxText.SetActive(true);
				RightButton.interactable = false;
			}else if(!isEnabled)
			{
				ShortageText.SetActive(true);
			}

			LeftButton.OnClickAsObservable().Subscribe(_ => 
			{
				ScreenManager.Instance.CloseDialog(false);
			}).AddTo(ScreenManager.Instance.CurrentScreen);

			// ThrottleFirst drops repeat taps within one second, so one tap sends one request.
			RightButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).Subscribe(_ => 
			{
				if(isEnabled)
				{
					ObservableJRpc.UseCoinRequest(sd.ID).Subscribe(__ =>
					{
						ScreenManager.Instance.ShowDialog(resDialog,null).Subscribe().AddTo(ScreenManager.Instance.CurrentScreen);
						request.OnNext(Unit.Default);
						request.OnCompleted();
					},
					((Exception ex) =>
					{
						CodexUtil.ELog(string.Format("ガーディアン所持枠拡張通信エラー[ex] : {0}",ex));
					})).AddTo(ScreenManager.Instance.CurrentScreen);
				}else
				{
					// When coins are short, shows common dialog 16 with a text and closes the
					// dialog once any button result arrives.
					var dct = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon,int>(DATAPOOL.ROOT.Dialogcommon , 16);
					// Publish().RefCount() shares one dialog sequence among subscribers.
					IObservable<DialogButton> parentObservable = ObservableDialog.Create(dct ,TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_129)).Publish( ).RefCount( );
					parentObservable.Subscribe(result=>
					{
						ScreenManager.Instance.CloseDialog();
					}).AddTo(ScreenManager.Instance.CurrentScreen);
				}
				

			}).AddTo(ScreenManager.Instance.CurrentScreen);
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override void InitializeScreen()
		{
			// Closes after an early exit from setup. Base initialization still runs afterwards.
			if(isError)
			{
				ScreenManager.Instance.CloseDialog(false);
			}
			base.InitializeScreen();
		}
	}
}
