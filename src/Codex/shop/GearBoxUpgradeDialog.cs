using System;
using System.Collections;
using System.Linq;
using Datapool.Staticdata;

using UniRx;
using UnityEngine;
using UnityEngine.UI;
using CONSTPARAM;

namespace Codex.shop{
/// <summary>
/// 守護器の拡張ダイアログ
/// </summary>
public class GearBoxUpgradeDialog : ScreenBase
{
    /// <summary>
    /// Message Text
    /// </summary>
    [SerializeField]
    private Text Message;
    
    // ビフォアの数
    [SerializeField]
    private Text HavesText;
    
    // ビフォアの数
    [SerializeField]
    private Text BeforeText;
    
    // アフターの数
    [SerializeField]
    private Text AfterText;
    
    /// <summary>
    /// OKButton
    /// </summary>
    [SerializeField]
    private Button closeButton;

    
    /// <summary>
    /// Before the initialize screen.
    /// </summary>
    /// <returns>The initialize screen.</returns>
    /// <param name="initialRequestDataAsObservable">Initial request data as observable.</param>
    protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
    {
        // OK
        closeButton
            .OnClickAsObservable()
            .Subscribe(_=>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            })
            .AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);

        // ギア拡張個数データ【直接参照】
        var sdFunctionItem = ShopExtensions.getFunctionItem( (int)FunctionItem.ID.GEAR_STORAGE );
        
        // ギア所持数
        var haveGuardianNum = GearExtentions.HaveGears(DATAPOOL.ROOT).Count();

        // 拡張個数
        var sdAddNum = sdFunctionItem.value;
        
        // 現在の数
        var nowMaxNum = DATAPOOL.ROOT.userdata.GetMaxGearNum();

        // 拡張前の数（現在の数 - 拡張分の数）
        var beforeNum = nowMaxNum - sdAddNum;

        // This dialog is shown after the expansion, so the before value is worked back as now
        // minus the step. For example, 120 - 20 shows 100. It does not match when the last step
        // was cut short by the cap.
        BeforeText.text = string.Format("{0}/{1}", haveGuardianNum, beforeNum);
        AfterText.text = string.Format("{0}/<color=#EA9C00FF>{1}</color>", haveGuardianNum, nowMaxNum);
        
        yield break;
    }

    /// <summary>
    /// Initials the request data.
    /// </summary>
    /// <returns>The request data.</returns>
    public override IEnumerator InitialRequestData()
    {
        yield break;
    }
}
}
