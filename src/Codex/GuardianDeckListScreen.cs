/*
 * Screen for choosing a guardian to put in one slot of a deck. Before initialization, it creates
 * the shared guardian list in deck mode and routes each clicked cell to makeDialog. makeDialog may
 * refuse the choice; otherwise it saves the formation on the server, goes back a screen, and
 * starts a reset of the deck screen. The caller must set deckIndex, columnIndex and deckScreen
 * before the screen initializes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using System.Linq;
using CONSTPARAM;

namespace Codex {

public class GuardianDeckListScreen : ScreenBase
{
    [SerializeField]
    private GameObject guardianListPrefab;
    private GuardianListCommon guardianList;
    private PlayerGuardianInfo guardian = null;

    /// <summary>
    /// DeckScreenのForceRefresh用
    /// 戻る時押されたのが元のDeckScreenである事を判定する
    /// （AdvanceClass報酬受け取り後、強化不能な進化素材の画面から戻る時用）
    /// </summary>
    [HideInInspector]
    public GuardianDeckScreen deckScreen = null;

    /// <summary>
    /// Target slot, counted from 1. It is sent as is but read from the formation array as
    /// columnIndex - 1.
    /// </summary>
    public int columnIndex { get; set; }
    /// <summary>
    /// Deck number, counted from 1, sent to the server as deckIndex - 1.
    /// </summary>
    public int deckIndex { get; set; }

    protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
    {
        var listObj = gameObject.Add(guardianListPrefab, TransformCloneType.KeepOriginal, true);
        guardianList = listObj.GetComponent<GuardianListCommon>();
        guardianList.IsDeck = true;

        // Each click runs makeDialog as its own coroutine observable.
        guardianList.OnClickAsObservable()
            .SelectMany(cell => makeDialog(cell))
            .Subscribe().AddTo(this);

        yield return guardianList.CreateScreenAsync(false, deckIndex).ToYieldInstruction();
    }

    public override IEnumerator InitialRequestData()
    {
        yield break;
    }

    private IEnumerator makeDialog(GuardianCellController cell)
    {
        SingletonBase<TutorialController>.Instance.NextShow(false);

        // Only deck 1 is checked. If the chosen guardian is the one stored at formation[0] and the
        // target slot is empty, the UNSET_LEADER_GUARDIAN dialog is shown and nothing is saved.
        if (deckIndex == 1)
        {
            var formationData = UserData.formation;
            if (formationData.NullOrEmpty() == false && formationData[0] == cell.GuardianInfo.uniqueId)
            {
                if (formationData[columnIndex - 1] == string.Empty)
                {
                    yield return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.UNSET_LEADER_GUARDIAN)
                        .Do(_ => { SingletonBase<ScreenManager>.Instance.CloseDialog(); })
                        .ToYieldInstruction();
                    yield break;
                }
            }
        }
        // Example: deckIndex 1 and columnIndex 3 send (0, 0, 3, uniqueId).
        yield return ObservableJRpc.GuardianSetformation(deckIndex - 1, deckIndex - 1, columnIndex, cell.GuardianInfo.uniqueId).ToYieldInstruction();
        SingletonBase<ScreenManager>.Instance.OnBackPressed();

        // ToYieldInstruction subscribes at once, so resetDeckGuardian starts without this
        // coroutine waiting for it.
        Observable.FromCoroutine(() => deckScreen.resetDeckGuardian()).ToYieldInstruction();
    }

    /// <summary>
    /// 外部設定用
    /// </summary>
    public void SetInfo(PlayerGuardianInfo before)
    {
        guardian = before;
    }

    protected override void ScreenAnimated()
    {
        base.ScreenAnimated();
        
        SingletonBase<TutorialController>.Instance.NextShow(false);
    }
}

}
