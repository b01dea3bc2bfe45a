/*
 * Backs the in-battle option screen. It pauses battle when the screen begins initializing and
 * unpauses when the screen is destroyed. It wires a retire button that opens the retire
 * confirmation dialog and a return button that closes this dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class OptionController : ScreenBase
    {

        [SerializeField]
        Button retireButton = default(Button);
        [SerializeField]
        Button returnBattle = default(Button);

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            BattlePlayer.Instance.gamePause = true;
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            retireButton.OnClickAsObservable()
                .SelectMany(_ =>
                {
                    // SelectMany opens the dialog on every click and merges the dialog's result
                    // stream, which the empty Subscribe discards.
                    return ScreenManager.Instance.ShowDialog("RetaireConfirmationDialog", null, false);
                })
                .Subscribe()
                .AddTo(this);

            // The once variant runs the close a single time, so further clicks do nothing.
            returnBattle.OnClickAsObservableOnce()
                .Subscribe(_ =>
                {
                    ScreenManager.Instance.CloseDialog(false);
                })
                .AddTo(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unpausing on destroy applies whichever path closes the screen, not only the return
            // button.
            BattlePlayer.Instance.gamePause = false;
        }
    }
}
