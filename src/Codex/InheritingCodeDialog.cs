/*
 * A web-view dialog for carrying an account over. When its data is requested, it loads a page
 * whose address is built from the stored UUID and the device type. Closing it by button or by back
 * key sets TemporarilySaved.hikitugistatus to 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Codex
{
    public class InheritingCodeDialog : Codex.WebViewInfoDialog
    {

        [SerializeField]
        Image titleImage;

        public override IEnumerator InitialRequestData()
        {
            // PlayerPrefsData.UUID fills the first placeholder of the format string and the device
            // type fills the second.
            string url = string.Format(DatapoolApi.DALTALOR_BRIDGE_INHERITING_URL, PlayerPrefsData.UUID, TemporarilySaved.deviceType);
            CodexUtil.DLog(url);
            this.webView.Load(url);
            yield break;
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            titleImage.SetNativeSize();

            closeButton.OnClickAsObservable().Subscribe(_ => {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
                // The web view is hidden as well as the dialog being closed, with no transition
                // edge and a 0.4 second duration.
                this.webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
                TemporarilySaved.hikitugistatus = 1;
            }).AddTo(this.gameObject);
            yield break;
        }

        public override void onBackPressed()
        {
            base.onBackPressed();
            TemporarilySaved.hikitugistatus = 1;
        }

        void OnActiveInvisibleWebview(Unit _) {
            this.webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        }
    }
}
