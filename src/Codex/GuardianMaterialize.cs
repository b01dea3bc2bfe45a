/*
 * Lists the player's guardian orbs that have a positive count in a scroll container, and opens a
 * confirmation screen when one is clicked. BeforeInitializeScreen loads the guardian sprite sheet,
 * builds and sorts the orb list, and batch-loads icon and orb thumbnails for those ids. It then
 * wires the clicks pushed into OnClickAsObservable and asks the container to build its cells. A
 * click value of -1 opens a failure dialog, and any other value is looked up as an orb id and
 * pushes the check screen with that orb as its argument. The empty-state text shows only when no
 * orb qualifies.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Global;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Datapool.Staticdata;
using UnityEngine.SceneManagement;
using UnityEngine.ScreenManagement;

namespace Codex
{
    public class GuardianMaterialize : ScreenBase
    {

        [SerializeField]
        ScrollContainer ScrollContainer;

        [SerializeField]
        Text noneText;

        [SerializeField]
        Button SortButton;

        [SerializeField]
        GameObject SortDialogRes;

        public List<GuardianOrbInfo> ItemGuardians
        {
            get
            {
                return itemGuardians;
            }

            private set
            {
                itemGuardians = value;
            }
        }

        List<GuardianOrbInfo> itemGuardians = new List<GuardianOrbInfo>();

        /** クリック時のオブザーバー */
		public Subject<int> OnClickAsObservable = new Subject<int>();

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield return Observable.StartAsCoroutine(
               SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this)
                );

            // Orbs with num 0 or less are dropped, and so are entries whose guardian static data
            // is missing. The order is dictionary_id descending, then id ascending. For example,
            // dictionary ids 7, 3, 7 with ids 2, 1, 5 come out as 7/2, 7/5, 3/1.
            itemGuardians = DATAPOOL.ROOT.item_guardian.Where(item => item.num > 0)
                .Select(item => new GuardianOrbInfo(item))
                .Where(x => x != null && x.sd_guardian != null)
                .OrderByDescending(x => x.sd_guardian.dictionary_id)
                .ThenBy(x => x.id).ToList();
            List<IObservable<int>> cellClickList = new List<IObservable<int>>();

            //get all needed sprite
            yield return Observable.StartAsCoroutine(
                ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(itemGuardians.Select(orb => orb.id).Distinct().ToArray(), GuardianThumnailType.Icon, this)
            );
            yield return Observable.StartAsCoroutine(
                ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(itemGuardians.Select(orb => orb.id).Distinct().ToArray(), GuardianThumnailType.Orb, this)
            );
            //dict id-guardian
            var itemDic = itemGuardians.ToDictionary(t => t.id);
            // ToDictionary above throws on duplicate orb ids. Publish().RefCount() shares one
            // subscription to the subject between the two filters below, so each click value
            // reaches both filters and is handled by exactly one of them.
            var onClick = OnClickAsObservable.Publish().RefCount();
            onClick.Where(id => id == -1)
                .SelectMany(_ => ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.GUARDIAN_MATERIALIZE_FAILED))
                .Subscribe()
                .AddTo(gameObject);
            // This takes the first click that is not -1, pushes the screen and completes, and
            // RepeatUntilDestroy then subscribes again until this object is destroyed. An id
            // missing from the list throws KeyNotFoundException in the lookup.
            onClick.Where(id => id != -1)
                .Select(id => itemDic[id])
                .SelectMany(item => showDialogScreen(item))
                .FirstOrDefault()
                .RepeatUntilDestroy(this)
                .Subscribe()
                .AddTo(gameObject);
            ScrollContainer.Screen = this;
            ScrollContainer.CreateCells();

            noneText.enabled = (itemGuardians.Count == 0);
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        /// <summary>
        /// The push subscription is tied to this GameObject, and the coroutine ends at once so the
        /// outer SelectMany emits immediately.
        /// </summary>
        private IEnumerator showDialogScreen(GuardianOrbInfo orb)
        {
            SingletonBase<ScreenManager>.Instance.PushScreen(CONSTPARAM.SCREEN.GUARD_MATERIALIZE_CHECK, orb, LoadSceneMode.Single)
                .Subscribe()
                .AddTo(gameObject);
            yield break;
        }



    }
}
