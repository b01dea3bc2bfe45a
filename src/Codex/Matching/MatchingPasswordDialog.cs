/*
 * Runs a five-digit numeric keypad dialog for entering a room password. Ten digit buttons feed one
 * merged stream that appends to inputNumberText, and the clear and back buttons edit the same
 * text, which is the only state. OK acts only on exactly five digits: it stores them in
 * DATAPOOL.ROOT.matchSetting.password and then pushes MatchingJoiningOrderScreen. Close just
 * closes the dialog, and every subscription is made once in InitializeScreen and tied to this
 * component with AddTo.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;
using UniRx;

namespace Codex.Matching
{
    public class MatchingPasswordDialog : ScreenBase
    {
        [SerializeField]
        private Button button0;
        [SerializeField]
        private Button button1;
        [SerializeField]
        private Button button2;
        [SerializeField]
        private Button button3;
        [SerializeField]
        private Button button4;
        [SerializeField]
        private Button button5;
        [SerializeField]
        private Button button6;
        [SerializeField]
        private Button button7;
        [SerializeField]
        private Button button8;
        [SerializeField]
        private Button button9;
        [SerializeField]
        private Button clearButton;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Text inputNumberText;

        /*-----------------------------------*/

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // Each showing of the dialog starts with an empty entry, which the five-character
            // limit counts from.
            inputNumberText.text = string.Empty;

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            // The outer Merge subscribes the digit handler and the clear handler with a single
            // Subscribe call. ForEachAsync runs its action on each click and yields a Unit stream.
            Observable.Merge(
                Observable.Merge(
                    this.button0AsObservable(),
                    this.button1AsObservable(),
                    this.button2AsObservable(),
                    this.button3AsObservable(),
                    this.button4AsObservable(),
                    this.button5AsObservable(),
                    this.button6AsObservable(),
                    this.button7AsObservable(),
                    this.button8AsObservable(),
                    this.button9AsObservable())
                .ForEachAsync(value =>
                {
                    // Caps input at five characters, so a sixth digit press is ignored. Appending
                    // an int concatenates its text, so "12" plus 3 becomes "123".
                    if (inputNumberText.text.Length < 5)
                    {
                        inputNumberText.text += value;
                    }
                }),
                this.clearAsObservable())
                .Subscribe()
                .AddTo(this);

            // Clicks with fewer than five digits are dropped, so the button stays clickable but
            // does nothing until the entry is complete.
            okButton
                .OnClickAsObservable()
                .Where(_ => inputNumberText.text.Length == 5)
                .Do(_ =>
                {
                    // The entry is written to the shared setting before SelectMany starts the
                    // push, so matchSetting already holds it when the next screen is requested.
                    DATAPOOL.ROOT.matchSetting.password = inputNumberText.text;
                })
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.PushScreen(
                        ScreenManager.Screen.MatchingJoiningOrderScreen)
                )
                .Subscribe()
                .AddTo(this);

            closeButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SingletonBase<ScreenManager>.Instance.CloseDialog();
                })
                .AddTo(this);

            backButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    var str = inputNumberText.text;
                    // Back removes the last character, so "123" becomes "12"; on an empty entry it
                    // does nothing.
                    if (str.Length > 0)
                    {
                        inputNumberText.text = str.Remove(str.Length - 1);
                    }
                })
                .AddTo(this);
        }

        /*-----------------------------------*/

        IObservable<Unit> clearAsObservable()
        {
            // Returns a Unit stream that empties the entry on each click. It has no effect until
            // the merge in InitializeScreen subscribes it.
            return clearButton.OnClickAsObservable()
                .ForEachAsync(_ =>
                {
                    inputNumberText.text = string.Empty;
                });
        }

        /// <summary>
        /// Each digit helper maps its button's clicks to a fixed digit, so button0 through button9
        /// must reference the keys that show those digits.
        /// </summary>
        IObservable<int> button0AsObservable()
        {
            return button0.OnClickAsObservable()
                .Select(_ => 0);
        }

        IObservable<int> button1AsObservable()
        {
            return button1.OnClickAsObservable()
                .Select(_ => 1);
        }

        IObservable<int> button2AsObservable()
        {
            return button2.OnClickAsObservable()
                .Select(_ => 2);
        }

        IObservable<int> button3AsObservable()
        {
            return button3.OnClickAsObservable()
                .Select(_ => 3);
        }

        IObservable<int> button4AsObservable()
        {
            return button4.OnClickAsObservable()
                .Select(_ => 4);
        }

        IObservable<int> button5AsObservable()
        {
            return button5.OnClickAsObservable()
                .Select(_ => 5);
        }

        IObservable<int> button6AsObservable()
        {
            return button6.OnClickAsObservable()
                .Select(_ => 6);
        }

        IObservable<int> button7AsObservable()
        {
            return button7.OnClickAsObservable()
                .Select(_ => 7);
        }

        IObservable<int> button8AsObservable()
        {
            return button8.OnClickAsObservable()
                .Select(_ => 8);
        }

        IObservable<int> button9AsObservable()
        {
            return button9.OnClickAsObservable()
                .Select(_ => 9);
        }
    }
}
