/*
 * WebViewInfoDialog is a base dialog that embeds a UniWebView. On initialization it registers an
 * insets callback that fits the native view into the dialog's layout; it also hides and shows the
 * view when the app pauses and resumes, and it provides coroutines that fetch HTML into htmlString
 * and currentUrl or post a form through JavaScript run inside the page. GachaDetailDialog takes
 * its base URL from Argument and downloads url plus ".html" within DLOAD_TIMEOUT while the
 * connecting indicator shows. Its WebViewInitialize override loads htmlString into the view only
 * when the string is non-empty at that moment. A failed download leaves htmlString empty and opens
 * a connection error dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace Codex 
{
    public abstract class WebViewInfoDialog : ScreenBase
    {
        [SerializeField] protected UniWebView webView;
        [SerializeField] protected Button closeButton;

        protected string htmlString = string.Empty;
        protected string currentUrl = string.Empty;

        protected string userAgent = string.Empty;

        /// <summary>
        /// Seconds allowed for GetHtmlData's download before it is treated as an error.
        /// </summary>
        protected readonly float DLOAD_TIMEOUT = 2.0f;

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            WebViewInitialize();
        }

        /// <summary>
        /// Reference-unit amount taken off the computed top inset after scaling by rateY;
        /// subclasses can override it.
        /// </summary>
        protected virtual int TopPadding()
        {
            return 20;
        }

		void OnApplicationPause(bool pauseStatus) 
        {
			if (pauseStatus) 
            {
				CodexUtil.DLog(string.Format("Application Pose"));
				webView.Hide();
			} 
            else 
            {
				CodexUtil.DLog(string.Format("Application Resume"));
				webView.Show();
			}
		}

		public override void ViewDidAppear ()
		{
			base.ViewDidAppear ();
			webView.Show();
		}

        protected virtual void WebViewInitialize()
        {
            // The callback computes the insets from the current layout whenever the view asks for
            // them.
            webView.InsetsForScreenOreitation += InsetsForScreenOreitation;

            webView.SetUseWideViewPort(true);
        }

		/// <summary>
		/// Converts the dialog and web view RectTransform sizes from canvas reference units into
		/// native pixels.
		/// </summary>
		protected UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
		{
            Vector2 parentSizeDelta = this.gameObject.GetComponent<RectTransform>().sizeDelta;
            Vector2 childSizeDelta = webView.gameObject.GetComponent<RectTransform>().sizeDelta;
            Vector2 referenceResolution = SingletonBase<ScreenManager>.Instance.canvasObject.GetComponent<CanvasScaler>().referenceResolution;
			// Example: a native width of 1080 over a reference width of 720 gives rateX 1.5.
			float rateX = ScreenResolutionSetting.NativeResolution.x / referenceResolution.x;
			float rateY = ScreenResolutionSetting.NativeResolution.y / referenceResolution.y;

            webView.SetBackgroundColor(Color.clear);

			// Example with rateY 1.5: parent height 1280 and child sizeDelta.y -400 give |880 / 2|
			// * 1.5 = 660; the return value then subtracts TopPadding() * 1.5, which is 30 by
			// default, for a top inset of 630.
			int topPadding = (int)(Mathf.Abs((parentSizeDelta.y + childSizeDelta.y) / 2) * rateY);
			int leftPadding = (int)(Mathf.Abs((parentSizeDelta.x + childSizeDelta.x) / 2) * rateX);

			
			float webViewOffsetY = webView.gameObject.GetComponent<RectTransform>().offsetMin.y;
			float parentViewOffsetY = this.gameObject.GetComponent<RectTransform>().offsetMin.y;

			// The bottom inset sums both offsetMin.y values, so 40 and 0 at rateY 1.5 give 60.
			int bottomPadding = (int)((webViewOffsetY + parentViewOffsetY) * rateY);

            // The left and right insets are equal, both set to leftPadding.
            return new UniWebViewEdgeInsets(
                (int)(topPadding - TopPadding() * rateY),
                leftPadding, bottomPadding, leftPadding
			);
		}

        protected void LoadBlankPage()
        {
            CodexUtil.WLog("LoadBlankPage()");

            webView.Load();
        }

        /// <summary>
        /// Yields each frame until the request finishes or timeout seconds pass from the call, then
        /// yields the WWW itself.
        /// </summary>
        protected IEnumerator ResponseConnect(WWW www, float timeout)
        {
            CodexUtil.WLog("---- ResponseConnect() www.url = " + www.url);
            float requestTime = Time.time;

            while (!www.isDone)
            {
                if (Time.time - requestTime < timeout)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            yield return www;
        }

        protected IEnumerator getPostHtml(string url, byte[] postData, Dictionary<string, string> header)
        {
            CodexUtil.WLog("getPostHtml()");
            CodexUtil.WLog("url = " + url);
            CodexUtil.WLog("postData = " + postData);

            // The request gets a 30 second polling limit; on an error or an empty body, htmlString
            // and currentUrl keep their previous values.
            WWW www = new WWW(url, postData, header);
            yield return Observable.FromCoroutine(() => ResponseConnect(www, 30.0f))
                .StartAsCoroutine();

            // 接続失敗
            if (!string.IsNullOrEmpty(www.error))
            {
                CodexUtil.WLog("---- getPostHtml() " + www.error);

                yield break;
            }

            // 空？
            if (string.IsNullOrEmpty(www.text))
            {
                CodexUtil.WLog("---- getPostHtml() text = null");

                yield break;
            }

            htmlString = www.text;
            currentUrl = www.url;

            CodexUtil.WLog("---- currentUrl = " + currentUrl);
        }

        /// <summary>
        /// Backslashes are doubled first so the backslashes added for quotes and line breaks are
        /// not doubled again; it's becomes it\'s, and null becomes empty.
        /// </summary>
        private static string EscapeJsString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        protected IEnumerator postFormData(string action, Dictionary<string, string> formData)
        {
            CodexUtil.WLog("postFormData()");
            CodexUtil.WLog("action = " + action);

            // 送信用フォームデータを作成
            int counter = 0;
            // Builds a JavaScript object literal such as {'a':'1','b':'2'}, with a comma before
            // every pair after the first; an empty dictionary gives {}.
            string strFormData = "{";
            foreach (KeyValuePair<string, string> pair in formData)
            {
                if (0 < counter)
                {
                    strFormData += ",";
                }

                strFormData += "'" + EscapeJsString(pair.Key) + "'";
                strFormData += ":";
                strFormData += "'" + EscapeJsString(pair.Value) + "'";

                counter++;
            }
            strFormData += "}";

            CodexUtil.WLog("formData = " + strFormData);

            // HTMLをダウンロードし直さないと、postDataが取得できないので、
            // 空のHTMLをダウンロードしておく。
            LoadBlankPage();

            // execPost builds a hidden POST form with one hidden input per key in data, appends it
            // to the body and submits it, so the page navigates to action.
            webView.AddJavaScript("function execPost(action, data) {"
                + "var form = document.createElement('form');"
                + "form.setAttribute('action', action);"
                + "form.setAttribute('method', 'post');"
                + "form.style.display = 'none';"
                + "document.body.appendChild(form);"
                + "if (data !== undefined) {"
                    + "for (var paramName in data) {"
                        + "var input = document.createElement('input');"
                        + "input.setAttribute('type', 'hidden');"
                        + "input.setAttribute('name', paramName);"
                        + "input.setAttribute('value', data[paramName]);"
                        + "form.appendChild(input);"
                    + "}"
                + "}"
                + "form.submit();"
                + "}");
            
            // One frame passes between defining execPost and calling it.
            yield return null;

            // リクエスト発行（LoadL&戻る on iOS対応）
            webView.EvaluatingJavaScript("execPost('" + EscapeJsString(action) + "', " + strFormData + ")");
        }

        protected IEnumerator getPostHtmlToUnityWebRequest(string url, WWWForm postData)
        {
            CodexUtil.WLog("getPostHtml()");
            CodexUtil.WLog("url = " + url);
            CodexUtil.WLog("postData = " + postData);

            // On error only the message is logged, and htmlString keeps its earlier value.
            var www = UnityEngine.Experimental.Networking.UnityWebRequest.Post(url, postData);
            www.downloadHandler = new UnityEngine.Experimental.Networking.DownloadHandlerBuffer();
            yield return www.Send();
            
            if(www.isError) {
                Debug.Log(www.error);
            }
            else {
                htmlString = www.downloadHandler.text;
                currentUrl = www.url;

                CodexUtil.WLog("---- currentUrl = " + currentUrl);
            }
        }
    }

    /// <summary>
	/// ガチャの提供割合を表示する、WebViewをつかったダイアログのクラス
    /// </summary>
    public class GachaDetailDialog : WebViewInfoDialog 
	{
		#region Serializable Table
		[SerializeField] private Image img;
		#endregion

		private string url;

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// If Argument is not a string, url is null and the download path becomes just ".html".
			url = Argument as string;

			if(closeButton != null)
			{
                // The close subscription ends with this game object.
                closeButton.OnClickAsObservable().Subscribe(_ =>
                {
					ScreenManager.Instance.CloseDialog();
				})
				.AddTo(this.gameObject);
			}

            // BeforeInitializeScreen does not finish until the whole download is done, with the
            // connecting indicator shown meanwhile.
            yield return Observable.FromCoroutine(() => StartWebView()).StartAsCoroutine();
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();
		}

		protected override void WebViewInitialize()
		{           
            base.WebViewInitialize();

            // Without downloaded HTML the view keeps its insets setup but loads nothing.
            if(htmlString == null || htmlString == string.Empty)
            {
                CodexUtil.DLog(string.Format("WebView Initialize Error"));
                return;
            }

            webView.LoadHTMLString(htmlString, null);
		}

		public void SetTitle(Sprite sp)
		{
			img.sprite = sp;
			img.SetNativeSize();
		}
		
		private IEnumerator StartWebView()
		{ 
			ScreenManager.Instance.ShowConnecting();
            yield return Observable.FromCoroutine(() => GetHtmlData()).StartAsCoroutine();
			ScreenManager.Instance.HideConnecting();
        }

		private IEnumerator GetHtmlData()
		{
            // Cleared first so a failed or timed-out download leaves it empty rather than holding
            // older text.
            htmlString = string.Empty;
            string filepath = url + ".html";
            CodexUtil.DLog("filepath = " + filepath);
            
            // A timeout or error goes to CatchIgnore, which shows a connection error dialog and
            // ends the stream without a value, so the success callback never assigns htmlString.
            yield return ObservableWWW.Get(filepath)
            .Timeout(TimeSpan.FromSeconds(DLOAD_TIMEOUT))
            .CatchIgnore((Exception ex) => 
            {
                CodexUtil.ELog(string.Format("[www.error]:{0}", ex.Message));
                
                GameObject asyncLoad = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
                SingletonBase<ScreenManager>.Instance.ShowDialog(asyncLoad, new ConnectionErrorDialogParams("rc_connection_error_cant_retry")).SelectMany(error => 
                {
                    return error.GetComponent<ConnectionErrorDialog>().SetDialogObservable();
                })
                    .Subscribe()
                    .AddTo(this.gameObject)
                ;
            })
            .StartAsCoroutine( ( string www )=> 
            {
                htmlString = www;
            });

            CodexUtil.DLog("htmlString = " + htmlString);
        }
    }
}
