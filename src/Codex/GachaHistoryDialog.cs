/*
 * Dialog that lists the player's gacha history. InitialRequestData fetches the backlog through
 * ObservableJRpc into DATAPOOL. BeforeInitializeScreen subscribes SetItem to the observable it
 * receives, wires OK to close the dialog, and loads the cell prefab if none is serialized. SetItem
 * then adds one GachaHistoryCell for each non-null entry whose reward is a real guardian.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using Unity.Linq;
using System.Collections;
using UniRx.Triggers;
using Codex.Gacha;
using SRPG;

namespace Codex
{
	public class GachaHistoryDialog : ScreenBase
	{
		[SerializeField] GameObject GachaItemCell;
		[SerializeField] GameObject Container;
		[SerializeField] Button OkButton;
		[SerializeField] GameObject NotHistoryText;
		[SerializeField] GameObject CautionText;
		protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// スクリーン初期化前にしたい処理を書く
			
			initialRequestDataAsObservable
				.Subscribe(_ => SetItem())
					.AddTo(this.gameObject);
			
			OkButton.OnClickAsObservable().Subscribe(_ =>
			                                           {
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			}).AddTo(gameObject);
			
			
			// The coroutine waits here until the prefab has loaded, so later cell creation has a
			// template.
			if (GachaItemCell == null) {
				yield return AssetLoader.loadPrefab("GachaHistoryCell")
					.StartAsCoroutine(go =>
					                  {
						GachaItemCell = go;
					});
			}
		}
		
		public override IEnumerator InitialRequestData()
		{
			// 初期APIリクエスト処理を書く(APIが無くても空のコルーチンは必要)
			
			yield return ObservableJRpc.GetDischargeHistory ().StartAsCoroutine ();
			CodexUtil.DLog (DATAPOOL.ROOT.gacha_backlog.ToString ());
		}
		
		
		
		void SetItem()
		{
			var historys = DATAPOOL.ROOT.gacha_backlog.BacklogArray ();
			if (historys == null) {
				CodexUtil.ELog (string.Format("GachaHistryData is Null"));
				return;
			}
			// For an empty backlog both text objects keep their scene state.
			if (historys.Length > 0) {
				NotHistoryText.gameObject.SetActive (false);
				CautionText.SetActive (true);
			}
			for (int i = 0; i < historys.Length; i++) {
				// Any non-guardian entry is skipped, although it still counts toward the Length
				// check above.
				if(historys[i] != null && historys [i].rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL)
				{
					// Adds a copy of the cell prefab under Container, and adds GachaHistoryCell to
					// it when it lacks one.
					var History = Container.Add(GachaItemCell).SafeAddComponent<GachaHistoryCell>();
					History.SetHistoryData(historys[i]);
				}
			}
		}
		
		protected override void OnDestroy ()
		{
			// スクリーン終了処理を書く
			GachaItemCell = null;
			base.OnDestroy();
		}
	}
}
