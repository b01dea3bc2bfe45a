/*
 * A dialog that offers to open an external page. Its OK button hands a fixed address to the
 * platform's URL opener, and its close button asks the shared screen manager to close the current
 * dialog. No data is requested before the screen is built, so both handlers are wired in
 * InitializeScreen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using DG.Tweening;

namespace Codex
{
    public class ExternalAccessDialog : ScreenBase
    {
        [SerializeField]
        Button okButton = null;
        [SerializeField]
        Button closeButton = null;
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }
        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            #region EVENT
            string storeUrl = "http://google.com";
            okButton.OnClickAsObservable().Subscribe(_ =>
            {
                Application.OpenURL(storeUrl);
            }).AddTo(this.gameObject);
            closeButton.OnClickAsObservable().Subscribe(_ => {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            }).AddTo(this.gameObject);
            #endregion
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
