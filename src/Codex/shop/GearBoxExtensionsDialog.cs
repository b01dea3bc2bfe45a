/*
 * Shows a confirmation dialog for spending coins to enlarge the gear storage slots.
 * BeforeInitializeScreen finds the gear-storage function item and its shop entry. It shows the
 * current and resulting capacity, capped at 500, along with the coin balance and cost, and shows
 * the shortage or at-cap notice. The yes button sends a use-coin request; on success it opens the
 * completion dialog and signals RequestAsObservable once. With too few coins it shows a shortage
 * dialog instead. InitializeScreen closes the dialog when no shop entry was found.
 */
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
public class GearBoxExtensionsDialog : ScreenBase
{
    /// <summary>
    /// Message Text
    /// </summary>
    [SerializeField]
    private Text Message;
    
    // ギア拡張の文字
    [SerializeField]
    private Text BoxText;
    
    // ビフォアの数
    [SerializeField]
    private Text BeforeNumText;
    
    // アフターの数
    [SerializeField]
    private Text AfterNumText;
    
    // 所持
    [SerializeField]
    private Text HaveNum;
    
    // 消費
    [SerializeField]
    private Text ConsumeNum;
    
    // 単位（所持）
    [SerializeField]
    private Text HaveSufix;
    
    // 単位（消費）
    [SerializeField]
    private Text ConsumeSufix;
    
    // 不足テキスト
    [SerializeField]
    private GameObject ShortageText;
    
    // 限界テキスト
    [SerializeField]
    private GameObject MaxBoxText;
    
    /// <summary>
    /// カーソル操作 / いいえ
    /// </summary>
    [SerializeField]
    private Button LeftButton;
    
    /// <summary>
    /// カーソル操作 / はい
    /// </summary>
    [SerializeField]
    private Button RightButton;
    
    /// <summary>
    /// 拡張完了ダイアログ
    /// </summary>
    [SerializeField]
    private GameObject resDialog;

    // 通信実行の判定
    bool isError;
    
    // OKボタンが選択可能かどうか
    bool isEnabled;

    /// <summary>
    /// Request Subject
    /// </summary>
    /// <returns></returns>
    Subject<Unit> request = new Subject<Unit>();

    /// <summary>
    /// Request通知受け取り
    /// </summary>
    /// <returns></returns>
    public IObservable<Unit> RequestAsObservable()
    {
        // Hides the subject so callers cannot push values. It emits once and then completes after
        // a successful expansion request.
        return request.AsObservable();
    }

    /// <summary>
    /// Before the initialize screen.
    /// </summary>
    /// <returns>The initialize screen.</returns>
    /// <param name="initialRequestDataAsObservable">Initial request data as observable.</param>
    protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
    {
        // 個数拡張のデータ【ギア枠拡張が1種類しかないため、直接参照】
        var sdFunctionItem = ShopExtensions.getFunctionItem( (int)FunctionItem.ID.GEAR_STORAGE );
        // When the function item has no shop entry, isError is set and InitializeScreen closes the
        // dialog at once.
        var sd = ShopExtensions.getShop_sell_ByFunctionId(sdFunctionItem.ID);

        isError = false;
        if (sd == null)
        {
            isError = true;
            yield break;
        }

        // ギア所持数
        var haveGuardianNum = GearExtentions.HaveGears(DATAPOOL.ROOT).Count();

        string itemName = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_85);

        // 拡張個数
        var sdAddNum = sdFunctionItem.value;

        // 拡張個数
        var addNum = sdAddNum;
        
        // 拡張上限
        var maxNum   = 500;
        
        // 現在の数
        var nowMaxNum = DATAPOOL.ROOT.userdata.GetMaxGearNum();

        // 拡張後の数
        var afterNum = nowMaxNum + sdAddNum;

        // オーバーフロー防止の処理
        if (maxNum < afterNum)
        {
            afterNum = maxNum;
            // Example: a current maximum of 480 plus an add value of 30 gives 510. This is capped
            // to 500, and addNum becomes 20.
            addNum = maxNum - nowMaxNum;
        }

        
        // The format receives the coin cost, the item name, the uncapped add amount and the cap,
        // in that order.
        Message.text = string.Format(TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_86), sd.coin_use, itemName, sdAddNum, maxNum);
        BoxText.text = string.Format("{0} +{1}", itemName, sdAddNum);
        BeforeNumText.text = string.Format("{0}/{1}", haveGuardianNum, nowMaxNum);
        AfterNumText.text = string.Format("{0}/<color=#EA9C00FF>{1}</color>", haveGuardianNum, afterNum);



        // 所持
        var haveCoint = UserData.Coin();
        HaveNum.text = UserData.Coin().ToString();
        
        // 消費
        ConsumeNum.text = sd.coin_use.ToString();

        // 日本版以外は単位なし
        if (!ApplicationManager.IsJpApp)
        {
            HaveSufix.text = ConsumeSufix.text = string.Empty;
        }
        
        isEnabled = false;
        // isEnabled depends only on the coin balance. Reaching the cap is handled separately, by
        // disabling the yes button.
        if (UserData.Coin() >= sd.coin_use)
        {
            isEnabled = true;
        }

        // 最大数 のメッセージを表示
        if (nowMaxNum == maxNum)
        {
            // At the cap the yes button is disabled, and the shortage text is not shown even when
            // coins are short.
            MaxBoxText.SetActive(true);
            RightButton.interactable = false;
        }
        // 有償コインが足りない場合は、メッセージを表示
        else if (!isEnabled)
        {
            ShortageText.SetActive(true);
        }

        // いいえボタン
        LeftButton
            .OnClickAsObservable()
            .Subscribe(_=>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            })
            .AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);

        // はいボタン
        RightButton
            .OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
            .Subscribe(_ => {

                // The ThrottleFirst above drops repeat taps within one second, so a burst of taps
                // leads to a single request.
                if (isEnabled)
                {
                    ObservableJRpc.UseCoinRequest(sd.ID)
                        .Subscribe(__ =>
                        {
                            // はいを押すと拡張完了のダイアログを表示
                            SingletonBase<ScreenManager>.Instance.ShowDialog(resDialog, null, true)
                                .Subscribe()
                                .AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);
                            // OnCompleted follows the single OnNext, so subscribers get one
                            // notification and then their stream ends.
                            request.OnNext(Unit.Default);
                            request.OnCompleted();
                        }, ex =>
                        {
                            // On failure only an error is logged. The dialog stays open and no
                            // notification is sent.
                            CodexUtil.ELog(string.Format("ギア所持枠拡張通信エラー[ex] : {0}",ex));
                        })
                        .AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);
                }
                else
                {
                    // Shortage path: shows the common dialog record for this case. Once that
                    // dialog returns any result, the current dialog is closed with true.
                    var dialog = DatapoolFinderEx.findById<Dialogcommon,int>(DATAPOOL.ROOT.Dialogcommon , (int)CONSTPARAM.AsyncDialog.ID.SHOP_COIN_MANY );
                    var sharedOkReturn = ObservableDialog.Create( dialog , TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_129)).Share();
                    sharedOkReturn.Subscribe(result => {

                        SingletonBase<ScreenManager>.Instance.CloseDialog(true);
                    })
                    .AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);
                }
            })
            .AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);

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
    
    /// <summary>
    /// Initializes the screen.
    /// </summary>
    protected override void InitializeScreen()
    {
        // isError is set when the shop entry was missing, so the dialog closes here. The base
        // initialization still runs afterwards.
        if (isError)
        {
            ScreenManager.Instance.CloseDialog(false);
        }
        
        base.InitializeScreen();
    }
}
}
