using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Codex.Define;

namespace Codex
{
    /// <summary>
    /// Title screen (screen 76, after BootScreen). A tap starts the game: on the first start the
    /// terms are accepted (TermsDialog) and a UUID is made; then a session is opened through the
    /// bridge (native token, bridge login, and the user data for a new account), a new account
    /// picks its first name (PlayerNameInputDialog), and the tips/download screen takes over.
    /// When the boot could not fetch the server list, a tap boots again instead.
    /// </summary>
    public class TitleScreen : ScreenBase
    {
        /// <summary>TipsDownloadScreen's screen id in Screensetting.</summary>
        private const int TIPS_DOWNLOAD_SCREEN = 61;

        [SerializeField]
        private Button startButton;

        private bool starting;

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            startButton.OnClickAsObservable()
                .Where(_ => !starting)
                .Subscribe(_ => StartCoroutine(StartGame()))
                .AddTo(this);
        }

        private IEnumerator StartGame()
        {
            starting = true;
            if (TemporarilySaved.isInitializeError)
            {
                TemporarilySaved.isInitializeError = false;
                SetNextScreen((int)SCREEN_INDEX.QUIT).Subscribe().AddTo(this);
                yield break;
            }

            bool newAccount = !PlayerPrefsData.hasAccount();
            if (newAccount)
            {
                TemporarilySaved.termstatus = -1;
                yield return ShowDialogUntilClosed("TermsDialog");
                if (TemporarilySaved.termstatus != 1)
                {
                    starting = false;
                    yield break;
                }
                PlayerPrefsData.CreateUUID();
                PlayerPrefsData.CreatedUID = true;
            }

            bool opened = false;
            yield return OpenSession(newAccount).StartAsCoroutine(_ => opened = true, e => CodexUtil.ELog("TitleScreen session: " + e.Message));
            if (!opened)
            {
                starting = false;
                yield break;
            }

            if (newAccount)
            {
                yield return ShowDialogUntilClosed("PlayerNameInputDialog");
            }
            SetNextScreen(TIPS_DOWNLOAD_SCREEN).Subscribe().AddTo(this);
        }

        /// <summary>
        /// Native token → bridge login (uid and sid, which the static-data check and the login need)
        /// → for a new account, its user data.
        /// </summary>
        private static IObservable<Unit> OpenSession(bool newAccount)
        {
            return ObservableJRpc.GetNativeToken()
                .Do(dp => TemporarilySaved.nativeSessionId = dp.nativetoken.responseBody.nativeToken)
                .SelectMany(_ => ObservableJRpc.BridgeLogin())
                .SelectMany(dp => newAccount ? ObservableJRpc.CreateUserData() : Observable.Return(dp))
                .AsUnitObservable();
        }

        private IEnumerator ShowDialogUntilClosed(string dialogName)
        {
            GameObject dialog = null;
            yield return SingletonBase<ScreenManager>.Instance.ShowDialog(dialogName)
                .StartAsCoroutine(go => dialog = go, e => CodexUtil.ELog("TitleScreen dialog: " + e.Message));
            if (dialog != null)
            {
                yield return dialog.OnDestroyAsObservable().StartAsCoroutine();
            }
        }
    }
}
