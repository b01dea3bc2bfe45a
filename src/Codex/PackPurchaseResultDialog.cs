/*
 * Fills the pack purchase result dialog from the Shop_sell passed in as the screen Argument. It
 * sets the result message, adds one row per sold item under the list container, and wires the OK
 * button to close the dialog. All the work happens in BeforeInitializeScreen, and
 * InitialRequestData fetches nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Datapool.Staticdata;

using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

using CONSTPARAM;

namespace Codex
{
/// <summary>
/// パック購入結果ダイアログ.
/// </summary>
public class PackPurchaseResultDialog : ScreenBase 
{
    [SerializeField]
    private Text Message;
    
    [SerializeField]
    private GameObject ItemList;
  
    [SerializeField]
    private GameObject ItemLine;

    [SerializeField]
    private Button OkButton;

    /// <summary>
    /// Initials the request data.
    /// </summary>
    public override IEnumerator InitialRequestData()
    {
        yield break;
    }

    protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
    {
        // A missing Argument, or one that is not a Shop_sell, casts to null. The error is logged
        // and the dialog is left with no message, no rows and no OK handler.
        var sellItem = Argument as Shop_sell;
        if( null == sellItem )
        {
            CodexUtil.ELog("SellItemIsNull");
            yield break;
        }

        Message.text = sellItem.message_pack_result;

        foreach(Shop_sell_item item in sellItem.item)
        {
            var reward = new CodexRewardData(item.id, item.type, item.num);
            // Each row is a copy of the ItemLine template added under ItemList. The same num goes
            // into the reward data and into the displayed count.
            var itemLine = ItemList.gameObject.Add(this.ItemLine).GetComponent<PackPurchaseResultItemLine>();
            itemLine.SetItemInfo( reward, item.num );
        }

        OkButton.OnClickAsObservable()
            .Subscribe(x =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            })
            .AddTo(gameObject);


        yield break;
    }
}

}
