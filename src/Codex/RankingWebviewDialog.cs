/*
 * Shows a ranking web page in a dialog. When the web view initializes, it loads the URL passed as
 * the dialog argument with ".html" and a time query appended. The close button closes the dialog
 * through ScreenManager.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class RankingWebviewDialog : WebViewInfoDialog
	{
		[SerializeField]
		GameObject wevViewObject;
		[SerializeField]
		Image img;
	
		public override IEnumerator InitialRequestData (){ yield break; }

		protected override IEnumerator
		BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			if (closeButton != null) {
				closeButton
					.OnClickAsObservable ()
					.Subscribe (_ => SingletonBase<ScreenManager>.Instance.CloseDialog ())
					.AddTo (this.gameObject);
			}
			yield break;
		}
		
		protected override int TopPadding ()
		{
			return -20;
		}

		void OpenPage()
		{
			var url = base.Argument as string;

			DateTime nowTime = DateTime.Now;
			// Two-digit day, hour, minute and second are joined, so the 5th at 09:03:07 gives
			// "05090307" and the query changes every second.
			string dateString = 
				nowTime.Day.ToString("D2") +
				nowTime.Hour.ToString("D2") +
				nowTime.Minute.ToString("D2") +
				nowTime.Second.ToString("D2");
			string sendUrl = url + ".html?time=" + dateString;
			CodexUtil.DLogOnDebugClient ("ranking webView url = " + sendUrl);
			webView.Load(sendUrl);
		}

		public void SetTitle(Sprite sp)
		{
			img.sprite = sp;
			img.SetNativeSize ();
		}

		protected override void WebViewInitialize ()
		{
			base.WebViewInitialize ();
			this.OpenPage ();
		}
	}
}
