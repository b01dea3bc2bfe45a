using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Codex.Define;
using Codex.Operation;

namespace Codex
{
    /// <summary>
    /// Title screen (screen 76, after BootScreen). A tap starts the game: on the first start the
    /// terms are accepted (TermsDialog) and a UUID is made; then a session is opened through the
    /// bridge (native token, bridge login, and the user data while the account has none yet), and the
    /// tips/download screen takes over (a new account's tutorial asks its name).
    /// When the boot could not fetch the server list, a tap boots again instead. Two buttons open the
    /// account transfer (InheritingCodeDialog) and the cache reset (ReplaceDataDialog). The screen changes
    /// are not tied to this screen's lifetime: the change destroys this screen on its way.
    /// </summary>
    public class TitleScreen : ScreenBase
    {
        [SerializeField]
        private Button startButton;
        [SerializeField]
        private Button inheritingCodeButton;
        [SerializeField]
        private Button replaceDataButton;

        private bool starting;

        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            startButton.OnClickAsObservable()
                .Where(_ => !starting)
                .Subscribe(_ => StartCoroutine(StartGame()))
                .AddTo(this);
            // Account transfer (its page marks hikitugistatus, which the bridge login sends) and the
            // download cache reset, both dialogs over the title.
            inheritingCodeButton.OnClickAsObservable()
                .Where(_ => !starting)
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("InheritingCodeDialog"))
                .Subscribe()
                .AddTo(this);
            replaceDataButton.OnClickAsObservable()
                .Where(_ => !starting)
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("ReplaceDataDialog"))
                .Subscribe()
                .AddTo(this);
        }

        private IEnumerator StartGame()
        {
            starting = true;
            if (TemporarilySaved.isInitializeError)
            {
                TemporarilySaved.isInitializeError = false;
                SetNextScreen((int)SCREEN_INDEX.QUIT).Subscribe();
                yield break;
            }

            if (!PlayerPrefsData.hasAccount())
            {
                TemporarilySaved.termstatus = -1;
                yield return ShowDialogUntilClosed("TermsDialog");
                if (TemporarilySaved.termstatus != 1)
                {
                    starting = false;
                    yield break;
                }
                PlayerPrefsData.CreateUUID();
            }

            // CREATE_UID is set once the server holds the account's user data.
            bool newAccount = !PlayerPrefsData.CreatedUID;
            bool opened = false;
            yield return OpenSession(newAccount).StartAsCoroutine(_ => opened = true, e => CodexUtil.ELog("TitleScreen session: " + e.Message));
            if (!opened)
            {
                starting = false;
                yield break;
            }

            if (newAccount)
                PlayerPrefsData.CreatedUID = true;
            SetNextScreen((int)ASSET_NAMES.Screen.No.PREPARE).Subscribe();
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
