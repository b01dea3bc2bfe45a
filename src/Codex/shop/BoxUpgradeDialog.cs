/*
 * Shows guardian capacity before and after an extension, with the after value highlighted. It
 * treats the current maximum in userdata as the value after the extension. The before value is
 * that maximum minus the value of function item 3. The close button subscription ends with this
 * dialog's own GameObject.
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
	public class BoxUpgradeDialog : ScreenBase
	{
		[SerializeField]
		private Text Message;
		[SerializeField]
		private Text HavesText;
		[SerializeField]
		private Text BeforeText;
		[SerializeField]
		private Text AfterText;
		[SerializeField]
		private Button closeButton;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			

			closeButton.OnClickAsObservable().Subscribe(_ => 
			{
				ScreenManager.Instance.CloseDialog(false);
			}).AddTo(gameObject);

			Datapool.Staticdata.Functionitem sdFunctionItem = ShopExtensions.getFunctionItem(3);

			//所持ガーディアン数
			var haveGuardianNum = DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT).Count();
			var sdAddNum = sdFunctionItem.value;

			var nowMaxNum = DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata);
			// For example, a current maximum of 600 and an item value of 50 give a before value of
			// 550.
			var beforeNum = nowMaxNum - sdAddNum;

			BeforeText.text = string.Format("{0}/{1}",haveGuardianNum,beforeNum);
			AfterText.text = string.Format("{0}/<color=#EA9C00FF>{1}</color>",haveGuardianNum,nowMaxNum);

			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
	}
}
