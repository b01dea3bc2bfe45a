/*
 * Shows purchased, free and total coin counts from ShopExtensions and offers a close button. In
 * non-JP builds, each number label swaps places with its suffix label in the sibling order, so the
 * suffix comes first among the parent's children.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;

namespace Codex.shop
{
    public class CoinDetailDialog : ScreenBase
    {
        [SerializeField]
        private Text PurchaseNum;
        [SerializeField]
        private Text PurchaseSufix;
        [SerializeField]
        private Text FreeNum;
        [SerializeField]
        private Text FreeSufix;
        [SerializeField]
        private Text SumNum;
        [SerializeField]
        private Text SumSufix;
        [SerializeField]
        private Button closeButton;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // Bound to this dialog's GameObject, so the subscription ends when the dialog is
            // destroyed.
            closeButton.OnClickAsObservable().Subscribe(_ => {
                ScreenManager.Instance.CloseDialog(false);
            }).AddTo(gameObject);

            PurchaseNum.text = ShopExtensions.PurchaseCoinNum;
            FreeNum.text = ShopExtensions.FreeCoinNum;
            SumNum.text = ShopExtensions.SumCoinNum;

            if (!ApplicationManager.IsJpApp)
            {
                // All six indices are read before any move, because each SetSiblingIndex call
                // shifts its siblings. For example, with the number at 0 and the suffix at 1,
                // moving the number to 1 shifts the suffix to 0, and setting the suffix to 0
                // leaves the swap complete.
                var purchaseNumIndex = PurchaseNum.gameObject.transform.GetSiblingIndex();
                var purchaseSufixIndex = PurchaseSufix.gameObject.transform.GetSiblingIndex();
                var freeNumIndex = FreeNum.gameObject.transform.GetSiblingIndex();
                var freeSufixIndex = FreeSufix.gameObject.transform.GetSiblingIndex();
                var sumNumIndex = SumNum.gameObject.transform.GetSiblingIndex();
                var sumSufixIndex = SumSufix.gameObject.transform.GetSiblingIndex();
                PurchaseNum.gameObject.transform.SetSiblingIndex(purchaseSufixIndex);
                PurchaseSufix.gameObject.transform.SetSiblingIndex(purchaseNumIndex);
                FreeNum.gameObject.transform.SetSiblingIndex(freeSufixIndex);
                FreeSufix.gameObject.transform.SetSiblingIndex(freeNumIndex);
                SumNum.gameObject.transform.SetSiblingIndex(sumSufixIndex);
                SumSufix.gameObject.transform.SetSiblingIndex(sumNumIndex);
            }

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
