/*
 * Lists only guardians whose EvoID is above zero in a shared list prefab added under this screen,
 * and clicking a cell pushes another screen with that cell's guardian info. BeforeInitializeScreen
 * holds initialization until the list has finished building, and InitialRequestData requests
 * nothing.
 */
namespace Codex {
using UnityEngine;
using UniRx;
using Unity.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GuardianEvolListScreen : ScreenBase {
    [SerializeField]
    GameObject guardianListPrefab;

    GuardianListCommon guardianList;



    protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable )
    {
        var listObj = this.gameObject.Add(guardianListPrefab, TransformCloneType.KeepOriginal, true);
        // The click subscription is made before the list is built, so cells are handled as soon as
        // they appear.
        this.guardianList = listObj.GetComponent<GuardianListCommon>();

        //UIの項目をクリックしたとき
        this.guardianList.OnClickAsObservable()
        .Do(cell => CodexUtil.DLog( cell.name + "OnClick!!"))
        .SelectMany( cell => SingletonBase<ScreenManager>.Instance.PushScreen( 19, cell.GuardianInfo ) )
        .Subscribe().AddTo(this);

        //リストを並び変え＆絞り込みし遷移するまでを待つ
        var createScreen = this.guardianList.CreateScreenAsync( false, 999,
        ( g ) => g.EvoID > 0);

        yield return createScreen.StartAsCoroutine();
    }

    public override IEnumerator InitialRequestData()
    {
        yield break;
    }

    protected override void InitializeScreen()
    {

        base.InitializeScreen();
    }
  

}
}
