/*
 * Dialog shown after a rename: it displays the name passed to setNewGuardianName and closes itself
 * through ScreenManager when the close button is pressed, requesting no data of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

using UniRx;
using UniRx.Triggers;

namespace Codex
{
    public class RenameCompleteDialog : ScreenBase
    {
		//! 新名称
		[SerializeField]
		private Text nameText = null;
		//! "閉じる"ボタン
        [SerializeField]
        private Button close = null;

		/// <summary>
		/// 画面初期化前に実行される非同期処理
		/// </summary>
		/// <param name="initialRequestDataAsObservable"></param>
		/// <returns></returns>
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// The subscription is tied to the dialog's GameObject, so it ends when that object is
			// destroyed.
			close.OnClickAsObservable()
            .Subscribe(_ =>
			{
				ScreenManager.Instance.CloseDialog(false);
			}).AddTo(gameObject);
            yield break;
		}

		public override IEnumerator InitialRequestData() 
		{
			yield break;
		}

		/// <summary>
		/// 新名称を設定する
		/// </summary>
		/// <param name="name">新名称</param>
		public void setNewGuardianName(string name)
		{
			nameText.text = name;
		}
	}
}
