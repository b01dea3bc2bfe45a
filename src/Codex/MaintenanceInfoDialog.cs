/*
 * A web-view dialog that requests no data. Before the screen is built, it makes its inherited
 * close button ask the shared screen manager to close the dialog, and it does not hide the web
 * view itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Codex
{
    public class MaintenanceInfoDialog : Codex.WebViewInfoDialog
    {

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            closeButton.OnClickAsObservable().Subscribe(_ => {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            }).AddTo(this.gameObject);
            yield break;
        }
    }
}
