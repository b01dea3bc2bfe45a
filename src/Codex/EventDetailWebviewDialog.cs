/*
 * Dialog that shows an event detail page in a web view. Argument gives the page name, stored
 * before the web view starts. Once the web view initialises, the HTML is fetched with a timestamp
 * query, and the body is loaded as an HTML string. On a failed request, a connection error dialog
 * appears and an empty string is loaded.
 */
using UnityEngine;
using UniRx;
using System;

namespace Codex
{
    public class EventDetailWebviewDialog : WebViewInfoDialog
    {
        private string htmlName;

        [SerializeField] private GameObject wevViewObject;

        public override System.Collections.IEnumerator InitialRequestData() { yield break; }
        protected override System.Collections.IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // Null if Argument is not a string.
            htmlName = Argument as string;
            if(closeButton != null)
            {
                closeButton.OnClickAsObservable().Subscribe(_ =>
                {
                    //閉じる
                    SingletonBase<ScreenManager>.Instance.CloseDialog();
                }).AddTo(gameObject);
            }

            yield break;
        }

        protected override int TopPadding()
        {
            // Returns a fixed negative padding for the web view's top edge.
            return -20;
        }

        private System.Collections.IEnumerator OpenEventDetailPage()
        {
            // Day, hour, minute and second, each two digits; for example, the 5th at 09:03:07
            // gives "05090307", so the query changes every second.
            DateTime dtNow = DateTime.Now;
            string temp = dtNow.Day.ToString("D2") + dtNow.Hour.ToString("D2") +
            dtNow.Minute.ToString("D2") + dtNow.Second.ToString("D2");
            string url = DatapoolApi.EVENT_DETAIL_URL + htmlName + ".html?time=" + temp;
            CodexUtil.DLogOnDebugClient("event detail url = " + url);

            // Reset so that a failed request leaves an empty page rather than earlier content.
            htmlString = string.Empty;
            // CatchIgnore swallows the timeout or error after showing the dialog, so the coroutine
            // ends without calling the result handler.
            yield return ObservableWWW.Get(url).Timeout(TimeSpan.FromSeconds(requestTimeoutSeconds)).CatchIgnore((Exception ex) =>
            {

                CodexUtil.ELog(string.Format("[www.error]:{0}", ex.Message));
                var ConnectionError = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
                SingletonBase<ScreenManager>.Instance.ShowDialog(ConnectionError, new ConnectionErrorDialogParams("rc_connection_error_cant_retry"))
                    .SelectMany(error => error.GetComponent<ConnectionErrorDialog>()
                     .SetDialogObservable())
                    .Subscribe()
                    .AddTo(gameObject);

            }).StartAsCoroutine(www =>
            {
                htmlString = www;
            });

            // Runs after the request finishes either way, loading the fetched HTML or the empty
            // string.
            webView.LoadHTMLString(htmlString);
        }

        protected override void WebViewInitialize()
        {
            base.WebViewInitialize();
            // The fetch starts only after base initialisation, so webView exists by the time the
            // page loads.
            StartCoroutine(OpenEventDetailPage());
        }
    }
}
