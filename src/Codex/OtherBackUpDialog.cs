/*
 * Web-view dialog that loads the backup page for this player and device, and closes when its close
 * button is pressed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class OtherBackUpDialog : WebViewInfoDialog
	{
		public override IEnumerator InitialRequestData()
		{
			// The URL is filled with PlayerPrefsData.UUID and the device type. Cookies are cleared
			// before loading, so earlier web-view sessions do not carry into this page.
			var BackUpURL = string.Format(DatapoolApi.DALTALOR_BRIDGE_BACKUP_URL,PlayerPrefsData.UUID, TemporarilySaved.deviceType);
			CodexUtil.DLog (BackUpURL);
			webView.CleanCookie ();
			webView.Load (BackUpURL);
			yield break;
		}

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog();
				webView.Hide();
			})
				.AddTo(gameObject);

			yield break;
		}

		public override void onBackPressed ()
		{
			base.onBackPressed();
		}
	}
}
