/*
 * Shows an HTML string in a UniWebView that sits over this object's RectTransform, with edge
 * insets taken from the canvas layout and scaled to native resolution. showWebView registers the
 * inset callback, activates viewObj, loads the HTML and shows it. HideWebView hides the view.
 * While isHide is false, the pause handler hides the view on pause and shows it again on resume.
 * SetHide destroys the UniWebView component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>
	/// WebView用サイズ取得クラス
	/// </summary>
	public class WebViewSizeSetting : MonoBehaviour {
		protected const int topPadding = 50 ;
		protected const int Padding = 5 ;

		// =============================================================
		// SerializeField
		// =============================================================

		[SerializeField]
		private UniWebView View;
		
		[SerializeField]
		private GameObject viewObj;
		
		/// <summary>
		/// trueは非表示
		/// </summary>
		private bool isHide = true;
		
		/// <summary>
		/// ウェブビュー開く
		/// </summary>
		/// <param name="webStr">ウェブ string.</param>
		public void showWebView(string webStr) {
			// The view's insets come from InsetsForScreenOreitation, which is registered here
			// before the HTML is loaded and shown.
			View.InsetsForScreenOreitation += InsetsForScreenOreitation;
			viewObj.SetActive(true);
			View.LoadHTMLString(webStr,null);
			View.Show();
			isHide = false;
		}
		
		/// <summary>
		/// ウェブビュー閉じる
		/// </summary>
		public void HideWebView() {
			View.Hide();
			isHide = true;
		}
		
		/// <summary>
		/// アプリケーション一時停止・再開時の処理
		/// </summary>
		/// <param name="pauseStatus">一時停止状態</param>
		void OnApplicationPause (bool pauseStatus)
		{
			// 非表示の際は何もしない
			CodexUtil.DLog(string.Format("IsHide {0}", this.isHide)) ;
			// Because of this check, a view hidden through HideWebView stays hidden when the app
			// resumes.
			if (this.isHide) return ;
			
			// アプリケーションの一時停止状態に応じて対応する
			if (pauseStatus) {
				CodexUtil.DLog(string.Format("Application Pose"));
				View.Hide() ;
			} else {
				CodexUtil.DLog(string.Format("Application Resume"));
				View.Show() ;
			}
		}
		
		/// <summary>
		/// WebViewを破棄する
		/// </summary>
		public void SetHide()
		{
			// Only the UniWebView component is destroyed; viewObj stays active and isHide is left
			// unchanged.
			Destroy(View) ;
		}
		
		/// <summary>
		/// ディスプレイを回転したときのインセットを割り出す
		/// 足りないぶんをEdgeInsetsで足した物を返して、ズレないようにする
		/// </summary>
		/// <param name="webView">WebView.</param>
		/// <param name="orientation">Orientation.</param>
		protected UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) {
			
			Rect canvasRect = ScreenManager.Instance.canvasObject.GetComponent<RectTransform>().rect;
			Vector2 webviewAnchor = this.gameObject.GetComponent<RectTransform>().anchoredPosition;
			Rect webviewRect = this.gameObject.GetComponent<RectTransform>().rect;
			
			// With a canvas height of 1000, a rect top of 200 and an anchor y of 100, padTop is
			// 500 + 200 − 100 = 600 canvas units.
			float padTop    = (canvasRect.height / 2 + webviewRect.top   - webviewAnchor.y);
			float padBottom = (canvasRect.height / 2 - webviewRect.bottom + webviewAnchor.y);
			float padLeft   = (canvasRect.width  / 2 + webviewRect.left);
			// The right inset copies the left one, so the horizontal insets are always symmetric.
			float padRight  = padLeft;
			
			Vector2 canvasReso = ScreenManager.Instance.canvasObject.GetComponent<CanvasScaler>().referenceResolution;
			// These ratios convert canvas reference units to native pixels; for example, a native
			// width of 1080 over a reference width of 720 gives 1.5.
			float screenRatioX = ScreenResolutionSetting.NativeResolution.x / canvasReso.x;
			float screenRatioY = ScreenResolutionSetting.NativeResolution.y / canvasReso.y;
			
			webView.SetBackgroundColor(Color.clear);
			CodexUtil.DLog("canvasRect.w:" + canvasRect.width + " canvasRect.h:" + canvasRect.height);
			CodexUtil.DLog("webviewAnchor.x:" + webviewAnchor.x + " webviewAnchor.y:" + webviewAnchor.y);
			CodexUtil.DLog("webviewRect.top:" + webviewRect.top + " webviewRect.left:" + webviewRect.left + "webviewRect.bottom:" + webviewRect.bottom + " webviewRect.right:" + webviewRect.right);
			CodexUtil.DLog("canvasReso.x:" + canvasReso.x + " canvasReso.y:" + canvasReso.y);
			CodexUtil.DLog("screenRatioX:" + screenRatioX + " screenRatioY:" + screenRatioY);
			CodexUtil.DLog("webviewtop:" + padTop + " webviewleft:" + padLeft + " webviewbottom:" + padBottom + " webviewright:" + padRight);
			
			// ViewのFixed範囲を絶対座標で指定する
			webView.SetBackgroundColor(Color.clear);
			// The arguments go in the order top, left, bottom, right, and each is truncated by the
			// int cast, so a padTop of 600 with a ratio of 1.5 gives 900.
			return new UniWebViewEdgeInsets((int)(padTop*screenRatioY), (int)(padLeft*screenRatioX), (int)(padBottom*screenRatioY), (int)(padRight*screenRatioX));
		}
	}
}
