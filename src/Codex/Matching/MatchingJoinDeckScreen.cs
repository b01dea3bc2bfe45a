/*
 * Drives the deck-select screen used when joining a match. The sortie button is enabled only while
 * the deck screen reports a valid deck. A click runs a capacity check, stores the chosen deck
 * index, then pushes the next screen: screen 72 when the match setting needs a password, otherwise
 * screen 43. The click stream is shared through Publish/RefCount, and RepeatUntilDestroy
 * resubscribes whenever the chain completes, until this component is destroyed.
 */
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.SceneManagement;

using System.Linq;

using UniRx;
using UnityEngine.UI;
using System;

namespace Codex.Matching
{
    public class MatchingJoinDeckScreen : MonoBehaviour
    {
        [SerializeField]
        private Button sortieButton;

        [SerializeField]
        private Image titleImage;

        [SerializeField]
        private Sprite titleSprite;

        [SerializeField]
        private Material titlemask;

        [SerializeField]
        private ScrollRectSnap scrollRect;

        // Use this for initialization
        private void Start()
        {
            //決定ボタン活性
            GetComponent<GuardianDeckScreen>()
                .DeckOkAsObservalbe()
                .Subscribe(v =>
                {
                    // A false value from the deck screen blocks clicks until a valid deck is
                    // reported again.
                    sortieButton.interactable = v;
                })
                .AddTo(this);

            // The password need is read once here, so a later change does not switch which branch
            // is wired.
            var NeedPassword = (DATAPOOL.ROOT.matchSetting.needPassword == 1);
            if (NeedPassword == true)
            {
                //決定ボタンへ
                onClickSortieButton()
                    .Do(_ =>
                    {
                        CodexUtil.DLog("matching deck index = " + DATAPOOL.ROOT.matchSetting.deckIndex);
                    })
                    //パスワードあり
                    .SelectMany(_ =>
                    {
                        // The bool emitted by onClickSortieButton is not used; the target screen
                        // was already chosen by the branch.
                        return
                        SingletonBase<ScreenManager>.Instance.PushScreen(72);

                    })
                    .Subscribe()
                    .AddTo(this);
            }
            else
            {
                //決定ボタンへ
                onClickSortieButton()
                    .SelectMany(_ =>
                    {
                        return
                            SingletonBase<ScreenManager>.Instance.PushScreen(43);

                    })
                    .Subscribe()
                    .AddTo(this);
            }
        }

        /// <summary>
        /// Shows this screen's title art and sortie button. Enabling the component also lets Unity
        /// run Start if it has not run yet.
        /// </summary>
        public void SetActive()
        {
            this.enabled = true;
            titleImage.sprite = titleSprite;
            titleImage.material = titlemask;
            titleImage.SetNativeSize();
            sortieButton.gameObject.SetActive(true);
        }


        private IObservable<bool> onClickSortieButton()
        {
            // ThrottleFirst drops any click within 100 ms of the last accepted one; for example,
            // clicks at 0 ms and 60 ms give a single check.
            return sortieButton.OnClickAsObservable()
                //連打対策 0.1秒で再通知を弾く
                .ThrottleFirst(TimeSpan.FromMilliseconds(100))
                //デッキチェック
                .SelectMany(_ =>
                {
                    CodexUtil.DLog("決定ボタン");
                    // StartCheck may show a dialog. Only a true result lets the click through to
                    // save the deck index.
                    return StartCheck();
                })
                .Where(checkNum => checkNum)
                .Select(_ => 
                {
                     
                    // The deck index is saved only after the check passes, taken from the snapped
                    // horizontal page index.
                    DATAPOOL.ROOT.matchSetting.deckIndex = scrollRect.hIndex.Value;
                    var NeedPassword = (DATAPOOL.ROOT.matchSetting.needPassword == 1);
                    return NeedPassword;
                })
                .RepeatUntilDestroy(this)
                .Publish()
                .RefCount();
        }

        /// <summary>
        /// Returns true at once when holdings fit. When the held guardian or gear count is above
        /// its maximum, it shows the matching shortage dialog and passes on that dialog's button
        /// result; guardians are checked before gear.
        /// </summary>
        private IObservable<bool> StartCheck()
        {
            if(UserData.GuardianMax() < DATAPOOL.ROOT.HaveGuardians().Count)
            {
                return SingletonBase<ScreenManager>.Instance
                    .ShowDialog("NewLayoutDialog")
                    .Select(go => go.GetComponent<NewLayoutDialog>())
                    .SelectMany(dialog => 
                    {
                        dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.GUARDIAN_SHORTAGE;
                        return dialog.OnClickButtons();
                    });
            }
            if(UserData.GearMax() < DATAPOOL.ROOT.HaveGears().Count)
            {
                return SingletonBase<ScreenManager>.Instance
                    .ShowDialog("NewLayoutDialog")
                    .Select(go => go.GetComponent<NewLayoutDialog>())
                    .SelectMany(dialog => 
                    {
                        dialog.type = NewLayoutDialog.NL_DIALOG_TYPE.GEAR_SHORTAGE;
                        return dialog.OnClickButtons();
                    });
            }
            return Observable.Return(true);
        }
    }
}
