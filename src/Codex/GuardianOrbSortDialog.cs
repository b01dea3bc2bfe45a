/*
 * Sort dialog that merges the clicks of its three cells into one key stream, and any key closes
 * the dialog. Its lifecycle coroutines do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Global;
using UniRx;
namespace Codex
{
    public class GuardianOrbSortDialog : ScreenBase
    {
        [SerializeField]
        GuardianOrbSortCell DictionaryButton;
        [SerializeField]
        GuardianOrbSortCell RealityButton;
        [SerializeField]
        GuardianOrbSortCell CloseButton;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        public IObservable<int> ObservableSortKey()
        {
            var stream = new List<IObservable<int>>();
            stream.Add(DictionaryButton.onClick());
            stream.Add(RealityButton.onClick());
            stream.Add(CloseButton.onClick());
            // Do runs for each subscriber, so every subscription to this stream calls CloseDialog
            // on each click. The key is passed on unchanged after the dialog closes.
            return Observable.Merge(stream).Do(sortkey =>
            {
                onClickButton(sortkey);
            });
        }

        private void onClickButton(int sortKey)
        {
            SingletonBase<ScreenManager>.Instance.CloseDialog();
        }


    }
}
