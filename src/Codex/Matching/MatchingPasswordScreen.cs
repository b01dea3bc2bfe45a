/*
 * Runs a full-screen version of the five-digit room password keypad. The digit, clear and back
 * buttons edit inputNumberText and copy the result into passwordRP, whose length decides whether
 * OK is interactable. OK with five digits stores them in DATAPOOL.ROOT.matchSetting.password and
 * pushes MatchingJoiningOrderScreen, while close goes back through the screen manager. When the
 * screen reappears after the player was removed from a room, it clears that flag and shows a
 * notice dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;

namespace Codex.Matching
{
    public class MatchingPasswordScreen : ScreenBase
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
        /// <summary>
        /// Mirrors inputNumberText: each edit path sets it after changing the text, so the OK
        /// button's state follows the entry.
        /// </summary>
        [SerializeField]
        private StringReactiveProperty passwordRP = new StringReactiveProperty();

        /*-----------------------------------*/

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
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

            // One Subscribe activates both the digit handler and the clear handler, each a
            // ForEachAsync Unit stream, and AddTo ends them with this component.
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
                    // Digits are accepted only while the entry is under five characters, and the
                    // property is updated only when a digit was actually added.
                    if (inputNumberText.text.Length < 5)
                    {
                        inputNumberText.text += value;
                        passwordRP.Value = inputNumberText.text;
                    }
                }),
                this.clearAsObservable())
                .Subscribe()
                .AddTo(this);

            // Maps each password value to whether it has exactly five characters and sets
            // okButton.interactable from that. For example, "1234" disables the button and "12345"
            // enables it.
            passwordRP
                .Select(s => s.Length == 5)
                .SubscribeWithState(okButton, (v, btn) =>
                {
                    btn.interactable = v;
                })
                .AddTo(this);

            // The Where clause repeats the five-digit rule as a guard on the click itself,
            // independent of the interactable state.
            okButton
                .OnClickAsObservable()
                .Where(_ => inputNumberText.text.Length == 5)
                .Do(_ =>
                {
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
                    // Closing is routed through the screen manager's back handling rather than
                    // CloseDialog.
                    SingletonBase<ScreenManager>.Instance.OnBackPressed();
                })
                .AddTo(this);

            backButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    var str = inputNumberText.text;
                    // Back deletes one character, so "123" becomes "12"; an empty entry and
                    // passwordRP are left unchanged.
                    if (str.Length > 0)
                    {
                        inputNumberText.text = str.Remove(str.Length - 1);
                        passwordRP.Value = inputNumberText.text;
                    }
                })
                .AddTo(this);
        }

        /*-----------------------------------*/

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // The flag is cleared before anything else, so the notice appears once per removal
            // even if the screen appears again.
            if (DATAPOOL.ROOT.matchSetting.isKickFromRoom)
            {
                DATAPOOL.ROOT.matchSetting.isKickFromRoom = false;
                // Closes the current dialog and hides the connecting indicator before showing the
                // room-left notice, whose confirmation closes it again.
                SingletonBase<ScreenManager>.Instance.CloseDialog(true);
                SingletonBase<ScreenManager>.Instance.HideConnecting();

                ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_LEAVED)
                    .Subscribe(__ =>
                    {
                        SingletonBase<ScreenManager>.Instance.CloseDialog();
                    })
                    .AddTo(this);
            }
        }

        IObservable<Unit> clearAsObservable()
        {
            // Clearing also resets passwordRP to empty, which disables OK.
            return clearButton.OnClickAsObservable()
                .ForEachAsync(_ =>
                {
                    inputNumberText.text = string.Empty;
                    passwordRP.Value = inputNumberText.text;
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
