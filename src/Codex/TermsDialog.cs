/*
 * A terms-of-use dialog that records the user's answer in TemporarilySaved.termstatus. Accept sets
 * the status to 1 and the close button sets it to 0, and both then close through the shared screen
 * manager. The back key runs the base handling and then sets the status to 0. The detail and
 * policies buttons open the terms and the policies in web views and leave the status unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UniRx;

namespace Codex
{
    public class TermsDialog : ScreenBase
    {
        #region SERIALIZE FIELD
        [SerializeField]
        Button buttonAccept = null;
        [SerializeField]
        Button buttonClose = null;
        [SerializeField]
        Button buttonPolicies = null;
        [SerializeField]
        Button buttonDetail = null;
        #endregion SERIALIZE FIELD

        #region OVERRIDE
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            //イベント
            this.buttonAccept.OnClickAsObservable().Subscribe(_ =>
            {
                // The status is written before CloseDialog, so anything the close triggers already
                // sees the new value.
                TemporarilySaved.termstatus = 1;
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            }).AddTo(this.gameObject);
            this.buttonClose.OnClickAsObservable().Subscribe(_ =>
            {
                TemporarilySaved.termstatus = 0;
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            }).AddTo(this.gameObject);
            this.buttonDetail.OnClickAsObservable().Subscribe(_ =>
            {
                // Each click subscribes to a fresh CreateWebView sequence, whose lifetime is tied
                // to this game object.
                ObservableDialog.CreateWebView(DatapoolApi.DALTALOR_TERMS, "dialog_title120")
                    .Subscribe()
                    .AddTo(this.gameObject);

            }).AddTo(this.gameObject);
            this.buttonPolicies.OnClickAsObservable().Subscribe(_ =>
            {
                ObservableDialog.CreateWebView(DatapoolApi.DALTALOR_POLICIES, "dialog_title121")
                    .Subscribe()
                    .AddTo(this.gameObject);

            }).AddTo(this.gameObject);
        }

        public override void onBackPressed()
        {
            base.onBackPressed();
            TemporarilySaved.termstatus = 0;
        }
        #endregion OVERRIDE
    }
}
