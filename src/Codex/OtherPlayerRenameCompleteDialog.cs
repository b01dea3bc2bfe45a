/*
 * Shows a name passed in through setNewName and closes itself through the screen manager when its
 * close button is pressed. It loads no data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

namespace Codex
{
    public class OtherPlayerRenameCompleteDialog : ScreenBase
    {
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Button close;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            close.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo(gameObject);

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        /// <summary>
        /// Called by the rename dialog after the rename call succeeds, to show the accepted name.
        /// </summary>
        public void setNewName(string name)
        {
            nameText.text = name;
        }
    }
}
