/*
 * Builds the click stream for a sort-choice dialog. ObservableSortKey gathers the GuardianSortCell
 * components on descendants whose names contain "Cell", merges their clicks with the close button,
 * and closes the dialog on every value it emits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;


namespace Codex
{
	public class FriendSortDialog : ScreenBase {
		[SerializeField]
		private DialogCommon dialogCommon;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		private Button closeButton;
		#region implementation

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		public IObservable<int> ObservableSortKey( bool helper = false)
		{
			var observablelist = new List<IObservable<int>>();
			//ソートセル一覧を取得する
			var guardian_category_cells =  this.gameObject.Descendants()
				.Where(go => go.name.Contains("Cell")).OfComponent<GuardianSortCell>();
			
			//取得したオブジェクトをループしてリストに詰める
			foreach (var guardian_category_cell in guardian_category_cells) {
				observablelist.Add(guardian_category_cell.onClick());
			}
			//Xを押したとき(この場合には-1を渡してソートの設定の保存の判定をしない)
			observablelist.Add(closeButton.OnClickAsObservable().Select(_ => -1));

			// Do runs inside the returned stream, so the dialog closes only once a caller
			// subscribes. Every key, including -1, still passes on to that subscriber.
			return Observable.Merge(observablelist).Do(sortkey => {
				onClickButton(sortkey);
			});
		}
		
		//ボタンが押されたらダイアログを閉じる
		private void onClickButton (int sortKey ) {
			//そのあと画面を閉じる
			ScreenManager.Instance.CloseDialog();
		}
		#endregion implementation
	}
}
