/*
 * A web-view dialog that requests no data. Its own close-button handler only returns, so this
 * class adds no behaviour when the close button is clicked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Codex
{
    public class InheritingCodeRestartDialog : Codex.WebViewInfoDialog
    {

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            closeButton.OnClickAsObservable().Subscribe(_ => {
                return;
            }).AddTo(this.gameObject);
            yield break;
        }
    }
}
