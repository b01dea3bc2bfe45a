/*
 * Shows a play-mode choice dialog and reports the choice as an integer stream. ClickAsObservable
 * merges single (1) and multi (2) button clicks with a subject that emits -1 on cancel. The
 * subject is fed by the close button, once InitializeScreen subscribes to it, and by the back key.
 * BeforeInitializeScreen loads the matching sprite sheet, and InitialRequestData starts a menu
 * tutorial.
 */
using System;
using System.Collections;
using Codex.Operation;
using Codex.UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex.Matching
{
    public class MatchingPlaySelectDialog : ScreenBase
    {
        #region UI
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button singleButton;

        [SerializeField]
        private Button multiButton;
        #endregion

        #region Subject
        /// <summary>
        /// Carries only the cancel value -1; once OnCompleted runs, later OnNext calls are ignored
        /// by the subject.
        /// </summary>
        private Subject<int> clickSubject = new Subject<int>();
        #endregion

        protected override void OnDestroy()
        {
            clickSubject.Dispose();
            clickSubject = null;

            closeButton = singleButton = multiButton = null;

            base.OnDestroy();
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield return SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.MATCHING, this).StartAsCoroutine();
        }

        public override IEnumerator InitialRequestData()
        {
            SingletonBase<TutorialController>.Instance.PlayMenuTutorial(TutorialMenu.menu_scene22);
            yield break;
        }

        protected override void InitializeScreen()
        {
            // ボタンの登録
            CodexUtil.DLog("initializescreen");
            // The empty Subscribe is needed because the Do side effect runs only while subscribed;
            // AddTo ends the subscription when the game object is destroyed.
            closeButtonAsObservable().Subscribe().AddTo(gameObject);
        }

        private IObservable<Unit> closeButtonAsObservable()
        {
            return closeButton.OnClickAsObservable().Do(_ => {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
                clickSubject.OnNext(-1);
                clickSubject.OnCompleted();
            });
        }

        // @return シングルゲームが選ばれた(1) or マルチゲームが選ばれた(2)
        private IObservable<int> singleButtonAsObservable()
        {
            return singleButton.OnClickAsObservable().Select(_ => 1);
        }

        private IObservable<int> multiButtonAsObservable()
        {
            return multiButton.OnClickAsObservable().Select(_ => 2);
        }

        public IObservable<int> ClickAsObservable()
        {
            // Each call subscribes the button streams anew, so every subscriber sees 1, 2 or -1.
            return clickSubject.AsObservable()
                .Merge(singleButtonAsObservable())
                .Merge(multiButtonAsObservable());
        }

        public override void onBackPressed()
        {
            base.onBackPressed();
            // Back press cancels exactly like the close button.
            clickSubject.OnNext(-1);
            clickSubject.OnCompleted();
        }

    }

}
