/*
 * Shows one row of the pack purchase result: the item name from the reward data, the count as a
 * plain integer and the reward's suffix text, all set by SetItemInfo.
 */
using Datapool.Staticdata;

using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
/// <summary>
/// パック購入結果ダイアログのアイテム行.
/// </summary>
public class PackPurchaseResultItemLine : MonoBehaviour 
{
    [SerializeField]
    private Text ItemName;

    [SerializeField]
    private Text ItemNum;

    [SerializeField]
    private Text Sufix;

    void Start ()
    {
    }

    public void SetItemInfo(CodexRewardData data,int num)
    {
        ItemName.text = data.rewardData.Name();
        ItemNum.text = num.ToString("D");
        Sufix.text = data.SuffixString();
    }

    void Update ()
    {
    }
}
}
