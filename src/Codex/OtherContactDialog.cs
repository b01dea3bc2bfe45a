/*
 * Contact-form dialog that posts user tags to a support page chosen by area.
 * BeforeInitializeScreen parses the area code from Argument, picks baseUrl and wires the close
 * button. It then fetches end-user info by RPC and posts the form fields through
 * StartWebViewForAndroid. StartWebView posts the same fields and loads the returned HTML into the
 * web view. GetPostHtmlData and GetPostWWWData store a POST response in htmlString, use a
 * 30-second timeout and show a non-retryable connection error dialog on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections;
using System.Collections.Generic;

namespace Codex
{
	public class OtherContactDialog : WebViewInfoDialog
	{
		/// <summary>
		/// Timeout in seconds used by both POST helpers below.
		/// </summary>
		float TIME_OUT_NUM = 30f;

		private const string URL_JP = "https://support.example/main.php?id=15081&la=0";
		private const string URL_NA = "https://support.example/main.php?id=15083&la=1";
		private const string URL_EU = "https://support.example/main.php?id=15082&la=2";

		private const string URL_REFUND = "https://support.example/spform.php?id=15081&la=0&h=00000000";
		/// <summary>
		/// Area codes; OtherContactSelectDialog passes them to this dialog as strings in Argument.
		/// </summary>
		public const int AREA_JP = 0;
		public const int AREA_NA = 1;
		public const int AREA_EU = 2;
		public const int REFUND = 3;

		private int area;
		private string baseUrl =string.Empty;

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{

			// Argument must be a numeric string, or int.Parse throws. A number outside 0–3 matches
			// no case and leaves baseUrl empty.
			area = int.Parse(Argument as string);
				switch (area) 
				{
				case AREA_JP:
					baseUrl = URL_JP;
					break;
				case AREA_NA:
					baseUrl = URL_NA;
					break;
				case AREA_EU:
					baseUrl = URL_EU;
					break;
				case REFUND:
					baseUrl = URL_REFUND;
					break;
				}
				if (closeButton != null)
				{
					// The connecting indicator is hidden as well, so closing during a request does
					// not leave it on screen.
					closeButton.OnClickAsObservable().Subscribe(_ =>
						{
							SingletonBase<ScreenManager>.Instance.HideConnecting();
							SingletonBase<ScreenManager>.Instance.CloseDialog(true);
						}).AddTo(gameObject);
				}

				// The form posts the tags of session/bridge/goodbye.
				yield return ObservableJRpc.GetBridgeEndUserInfo().StartAsCoroutine();
				// Sequential: the form POST starts only after the RPC coroutine has finished.
				yield return Observable.FromCoroutine (StartWebViewForAndroid).StartAsCoroutine ();
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();
		}

		protected override void WebViewInitialize()
		{
			base.WebViewInitialize ();
		}

		#region WebView通信関連
		/// <summary>
		/// WebView起動。
		/// </summary>
		/// <returns>The web view.</returns>
		private IEnumerator StartWebView()
		{
			CodexUtil.WLog("StartWebView()");
			// Ends silently when the goodbye data is absent; no indicator or error dialog appears
			// in that case.
			if (DATAPOOL.ROOT == null || DATAPOOL.ROOT.goodbye == null)
				yield break;
			var tagname = DATAPOOL.ROOT.goodbye.nativeTagName;
			var kData = DATAPOOL.ROOT.goodbye.keyTagName;

			SingletonBase<ScreenManager>.Instance.ShowConnecting();
			WWWForm form = new WWWForm();
			form.AddField("tagname", tagname);
			form.AddField("k", kData);
			Dictionary <string, string>header = new Dictionary<string, string>();
			header.Add ("Content-Type", "application/x-www-form-urlencoded");

			yield return Observable.FromCoroutine (() => getPostHtmlToUnityWebRequest (baseUrl, form)).StartAsCoroutine ();

			// A null or empty response only logs the error. Otherwise the JP app loads the HTML
			// with no base URL, and other apps resolve relative links against currentUrl.
			if (htmlString == null || htmlString == string.Empty) {
				CodexUtil.DLog(string.Format("WebView Initialize Error") );
				SingletonBase<ScreenManager>.Instance.HideConnecting();
			} else {
				
				if (ApplicationManager.IsJpApp) {
					webView.LoadHTMLString(htmlString,null);
				} else {
					webView.LoadHTMLString (htmlString, currentUrl);
				}
			}
			// Runs on both branches, so the indicator is hidden after a successful load too.
			SingletonBase<ScreenManager>.Instance.HideConnecting();
		}

		/// <summary>
		/// WebView起動。(Android)
		/// </summary>
		/// <returns>The web view.</returns>
		private IEnumerator StartWebViewForAndroid()
		{
			CodexUtil.WLog("StartWebViewForAndroid()");
			// Same early exit as StartWebView when the goodbye data is missing.
			if (DATAPOOL.ROOT == null || DATAPOOL.ROOT.goodbye == null)
				yield break;
			var tagname = DATAPOOL.ROOT.goodbye.nativeTagName;
			var kData = DATAPOOL.ROOT.goodbye.keyTagName;

			var formData = new Dictionary<string, string>();
			formData.Add("tagname", tagname);
			formData.Add("k", kData);
			yield return Observable.FromCoroutine (() => postFormData (baseUrl, formData)).StartAsCoroutine ();
		}




		/// <summary>
		/// POST送信。
		/// </summary>
		/// <returns>The html data.</returns>
		/// <param name="url">URL.</param>
		/// <param name="postData">POSTするデータ.</param>
		/// <param name="header">ヘッダ情報.</param>
		private IEnumerator GetPostHtmlData (string url, byte[] postData, Dictionary <string, string> header)
		{
			CodexUtil.WLog("GetPostHtmlData()");
			CodexUtil.WLog("url = " + url);
			CodexUtil.WLog("postData = " + postData.ToString());
			
			// CatchIgnore swallows the error after showing the dialog, so the coroutine still ends
			// normally and htmlString keeps its previous value.
			yield return ObservableWWW.Post (url, postData, header)						// POST開始
				.Timeout (System.TimeSpan.FromSeconds(TIME_OUT_NUM))														    // 30秒でタイムアウト
				.CatchIgnore ((System.Exception ex) => {				// 通信で何かが起きた
					CodexUtil.ELog (string.Format ("[www.error]:{0}", ex.Message));	// エラー文を表示をする
					SingletonBase<ScreenManager>.Instance.HideConnecting();
					var prefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
					SingletonBase<ScreenManager>.Instance.ShowDialog(prefab,new ConnectionErrorDialogParams("rc_connection_error_cant_retry"))
						.SelectMany(error => error.GetComponent<ConnectionErrorDialog>().SetDialogObservable(null, null))
						.Subscribe()
						.AddTo(gameObject);
				})
				.StartAsCoroutine ((string www) => {
					htmlString = www;
				});
			if (htmlString == string.Empty)yield break;
		}

		/// <summary>
		/// POST送信。
		/// </summary>
		/// <returns>The html data.</returns>
		/// <param name="url">URL.</param>
		/// <param name="postData">POSTするデータ.</param>
		/// <param name="header">ヘッダ情報.</param>
		private IObservable<Unit> GetPostWWWData (string url, byte[] postData, Dictionary <string, string> header)
		{
			CodexUtil.WLog("GetPostHtmlData()");
			CodexUtil.WLog("url = " + url);
			CodexUtil.WLog("postData = " + postData.ToString());
			
			// Returns a cold observable, so nothing is sent until it is subscribed. On success it
			// stores the body in htmlString and the final URL in currentUrl, which StartWebView
			// passes as the base URL.
			return ObservableWWW.PostWWW (url, postData)						// POST開始
				.Timeout (System.TimeSpan.FromSeconds(TIME_OUT_NUM))														    // 30秒でタイムアウト
				.CatchIgnore ((System.Exception ex) => {				// 通信で何かが起きた
					CodexUtil.ELog (string.Format ("[www.error]:{0}", ex.Message));	// エラー文を表示をする
					SingletonBase<ScreenManager>.Instance.HideConnecting();
					var prefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
					SingletonBase<ScreenManager>.Instance.ShowDialog(prefab,new ConnectionErrorDialogParams("rc_connection_error_cant_retry"))
						.SelectMany(error => error.GetComponent<ConnectionErrorDialog>().SetDialogObservable(null, null))
						.Subscribe()
						.AddTo(gameObject);
				})
				.Select(www  => {
					htmlString =  www.text;
					return www.url;
				})

				.Do(current => currentUrl = current)
				.AsUnitObservable();
		}
		#endregion
	}
}
