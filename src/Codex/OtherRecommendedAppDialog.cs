/*
 * Downloads HTML from a fixed URL with WWW and shows it in a UniWebView placed inside the dialog's
 * area. InitialRequestData registers the inset callback that sizes the web view.
 * BeforeInitializeScreen loads the page and shows it. SetTopParent stores the parent screen and
 * wires the close button, so closing works only after it has been called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

namespace Codex
{
    public class OtherRecommendedAppDialog : ScreenBase
    {
        protected const float topPadding = 5;

        [SerializeField]
        protected UniWebView webView;
        [SerializeField]
        protected Button closeButton;

        protected string htmlString = string.Empty;

        private OtherScreenTop m_Screen;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            htmlString = DatapoolApi.DALTALOR_BRIDGE_WEBSITE_URL;
            WWW www = new WWW(htmlString);
            Debug.Log(htmlString);
            // Waits for the download; the response text is loaded as an HTML string with no base
            // URL.
            yield return www;

            webView.LoadHTMLString(www.text, null);

            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            // UniWebView calls this inset callback to place the view for the current orientation.
            webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
            yield break;
        }

        ///<summary>
        ///ダイアログの親画面の情報をセット
        ///</summary>
        public void SetTopParent(OtherScreenTop helpScreen)
        {
            m_Screen = helpScreen;

            closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Centres the web view on the web view object's size in reference-resolution units, adds
        /// topPadding on every side, and scales the margins to native pixels. Example: reference
        /// 750x1334, object 650x1100 and native 1500x2668 give ratios 2 and 2, margins 50 and 117,
        /// insets 244 (first and third values) and 110 (second and fourth).
        /// </summary>
        protected UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
        {
            Vector2 size = gameObject.GetComponent<RectTransform>().sizeDelta;
            Vector2 rect = webView.gameObject.GetComponent<RectTransform>().sizeDelta;
            Vector2 referenceResolution = SingletonBase<ScreenManager>.Instance.canvasObject.GetComponent<CanvasScaler>().referenceResolution;
            float ratioX = ScreenResolutionSetting.NativeResolution.x / referenceResolution.x;

            float ratioY = ScreenResolutionSetting.NativeResolution.y / referenceResolution.y;
            webView.SetBackgroundColor(Color.clear);
            int height = (int)Mathf.Abs(rect.y);
            int width = (int)Mathf.Abs(rect.x);
            float blackW = (referenceResolution.x - width) / 2;
            float blackH = (referenceResolution.y - height) / 2;
            Debug.Log((int)(height - topPadding));
            Debug.Log(height);
            Debug.Log(width);
            Debug.Log(blackW);
            Debug.Log(blackH);
            return new UniWebViewEdgeInsets((int)((blackH + topPadding) * ratioY), (int)((blackW + topPadding) * ratioX), (int)((blackH + topPadding) * ratioY), (int)((blackW + topPadding) * ratioX));
        }

        /// <summary>
        /// On resume the background is set clear again.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == false)
            {
                webView.SetBackgroundColor(Color.clear);
            }
        }
    }
}
