/*
 * Shows the guardian list as a screen: before initialization it adds the list prefab as a child,
 * pushes the detail screen for any clicked cell, and waits until the list has finished building.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.ScreenManagement;

using Unity.Linq;

using UniRx;

namespace Codex
{
    public class GuardianListScreen : ScreenBase
    {
        [SerializeField] GameObject guardianListPrefab;
        GuardianListCommon guardianList;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            var listObj = gameObject.Add(guardianListPrefab);
            guardianList = listObj.GetComponent<GuardianListCommon>();

            guardianList.OnClickAsObservable().Subscribe(cell =>
            {
                SingletonBase<ScreenManager>.Instance.PushScreen(ScreenCategory.GUARDIAN_DETAIL, new GuardianDetailScreen.GuardianDetailSetting(cell.GuardianInfo)).Subscribe().AddTo(this);
            }).AddTo(this);

            yield return guardianList.CreateScreenAsync().StartAsCoroutine();
        }

        public override IEnumerator InitialRequestData()
        {
            // No data is requested here; the list reads owned guardians itself.
            yield break;
        }
        
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // Rebuilds the cells each time the screen is about to appear, without re-sorting.
            guardianList.UpdateList();
        }
    }
}
