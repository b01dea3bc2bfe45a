/*
 * A version-up notice whose only button opens a store page rather than closing the dialog. The
 * address is chosen once, when the screen is initialized, and captured by the click handler.
 * Android gets one store constant, and every other platform gets the other one; that includes the
 * editor, whose platform value is never Android.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using DG.Tweening;

namespace Codex
{
    public class NotificationVersionUpDialog : ScreenBase
    {
        [SerializeField]
        Button closeButton;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            #region EVENT
            string storeUrl = Application.platform == RuntimePlatform.Android ? DatapoolApi.GOOGLE_PLAY_URL : DatapoolApi.APP_STORE_URL;
            closeButton.OnClickAsObservable().Subscribe(_ => {
                Application.OpenURL(storeUrl);
            }).AddTo(this.gameObject);
            #endregion
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
