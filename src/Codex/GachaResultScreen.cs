/*
 * Screen wrapper around GachaResultController, driven in order. SetUpResult records the group id
 * and whether the draw is a single normal pull, then sets the controller up from the stored
 * gacha_lottery result, refreshes guardians and adds the skip trigger. OpenItems then plays the
 * reveal, shows the close button and opens the bonus dialog. Both return lazy observables, so
 * nothing runs until subscribed.
 */
namespace Codex
{
    using Codex.Gacha;
    using CONSTPARAM;
    using Datapool.Staticdata;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class GachaResultScreen : Object2D
    {
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private GameObject cellGrid;
        [SerializeField]
        private GachaResultController resultController;
        private List<int> _knowGuardian = new List<int>();
        private int Gacha_gruopId;
        private bool isSingleAndNormal;

        private IEnumerator BeginAnimation()
        {
            this.resultController.enabled = true;
            yield return this.resultController.StartAnimationAsync(this.Gacha_gruopId).StartAsCoroutine<UniRx.Unit>();
            // A single normal pull keeps the close button hidden after the reveal.
            this.closeButton.gameObject.SetActive(!this.isSingleAndNormal);
            this.resultController.ShowGachaOmakeDialog();
        }

        private IEnumerator SetUpCore()
        {
            yield return this.resultController.SetupAsync(DATAPOOL.ROOT.gacha_lottery).StartAsCoroutine<UniRx.Unit>();
            yield return ObservableJRpc.AllGuardianRequest().StartAsCoroutine<UniRx.Unit>();
            this.resultController.AddSkipTrigger(base.gameObject);
        }

        public IObservable<UniRx.Unit> OnClickCloseButton()
        {
            return this.closeButton.OnClickAsObservable();
        }

        public IObservable<UniRx.Unit> OpenItems()
        {
            return Observable.FromCoroutine(() => this.BeginAnimation(), false);
        }

        public IObservable<UniRx.Unit> SetUpResult(GachaData gachaData)
        {
            this.Gacha_gruopId = gachaData.group.ID;
            // Example: bulkdraw 1 with gacha_type 2 is single-and-normal; bulkdraw 10 or
            // gacha_type 3 is not.
            this.isSingleAndNormal = (gachaData.title.bulkdraw == 1) && (gachaData.group.gacha_type != 3);
            return Observable.FromCoroutine(() => this.SetUpCore(), false);
        }
    }
}
