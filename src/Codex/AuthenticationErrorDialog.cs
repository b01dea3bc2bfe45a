/*
 * A dialog screen whose only behavior is a close button that closes the dialog through
 * ScreenManager with a false argument; the data request and pre-initialization steps do nothing.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class AuthenticationErrorDialog : ScreenBase
    {
        [SerializeField]
        private Button closeButton;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            // The subscription is tied to this component, so it ends when the dialog is destroyed.
            closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            })
            .AddTo(this);
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
