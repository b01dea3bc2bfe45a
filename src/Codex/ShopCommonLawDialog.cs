/*
 * Dialog screen that shows a title sprite and a message taken from its DialogSetting argument; the
 * close button and the back key both close it through ScreenManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections;
using System.Linq;

namespace Codex
{
	/// <summary>
	/// 特定商取引商品概要表示／ポップアップ（アプリ用ダイアログレイアウト外部化）
	/// </summary>
	public class ShopCommonLawDialog : ScreenBase
	{
		[SerializeField]
		Text textComponent;
		[SerializeField]
		Image titleImage;
		[SerializeField]
		Button	closeButton;

		public override System.Collections.IEnumerator InitialRequestData()
		{
			yield break;
		}
		
		public override void onBackPressed()
		{
			base.onBackPressed ();
			ScreenManager.Instance.CloseDialog(false);
		}

		/// <summary>
		/// A missing or non-DialogSetting argument logs an error and leaves the screen unfilled,
		/// and each serialized component is skipped when unassigned.
		/// </summary>
		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable) {
			var dialogSetting = this.Argument as DialogSetting;
			if (dialogSetting == null) {
				Debug.LogError ("DialogSettingIsNull " + this.gameObject.name);
				yield break;
			}

			if(titleImage != null) 
			{
				titleImage.sprite = SpriteLoader.loadSprite(dialogSetting.title);
				titleImage.SetNativeSize();
			}
			if(textComponent != null)
			{
				textComponent.text = dialogSetting.message;
			}

			if (closeButton != null) {
				// OnClickAsObservableOnce takes only the first click, so this button closes the
				// dialog at most once.
				closeButton
					.OnClickAsObservableOnce()
					.SelectMany (_ => {
					ScreenManager.Instance.CloseDialog(false);
					return Observable.Empty<Unit> ();
				}).Subscribe ()
					.AddTo (this);
			}
		}
	}
}
