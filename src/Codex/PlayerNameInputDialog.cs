using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    /// <summary>
    /// Dialog that lets the player enter a name, sends it once with the decide button, then closes
    /// and moves the tutorial on.
    /// </summary>
    public class PlayerNameInputDialog : ScreenBase
    {
        [SerializeField]
        Button decideButton;

        [SerializeField]
        InputField inputField;

        TouchScreenKeyboard keyboard;
        /// <summary>
        /// Holds the latest text typed into the field, and is the value sent when decide is
        /// pressed.
        /// </summary>
        string playerName = string.Empty;

        protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
        {
            // All wiring runs per emission of the initial data, and every subscription is tied to
            // this object's lifetime.
            initialRequestDataAsObservable.Subscribe(xx =>
            {
                keyboard = TouchScreenKeyboard.Open(
                    inputField.text,
                    TouchScreenKeyboardType.Default);

                // キーボードが完了した時点で反映する
                keyboard.ObserveEveryValueChanged(x => x.done)
                    .Subscribe(value => {
                        // Fires on the first observed value of done and on every later change, not
                        // only on completion.
                        inputField.text = keyboard.text;
                    }).AddTo(gameObject);

                // Only the first click counts; if the request fails, the chain is subscribed
                // again.
                decideButton.OnClickAsObservableOnce()
                    .SelectMany(_ => ObservableJRpc.SetPlayerName(playerName))
                    .OnErrorRetry()
                    .Subscribe((DATAPOOL dlog) =>
                    {
                        // OK
                        SingletonBase<ScreenManager>.Instance.CloseDialog(false);
                        // The dialog closes before the tutorial advances.
                        SingletonBase<TutorialController>.Instance.NextTutorial();
                    }).AddTo(gameObject);

                // 名前
                inputField.OnValueChangeAsObservable()
                    .Subscribe(value =>
                    {
                        // Both handlers keep playerName in step with the field, so decide sends
                        // what was last typed.
                        playerName = value;
                        inputField.text = playerName;
                    }).AddTo(gameObject);
                inputField.OnEndEditAsObservable()
                    .Subscribe(value =>
                    {
                        playerName = value;
                        inputField.text = playerName;
                    }).AddTo(gameObject);
            }).AddTo(gameObject);

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
