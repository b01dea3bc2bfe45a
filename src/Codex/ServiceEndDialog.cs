/*
 * A service-end notice that picks one of three layouts before it is built. BeforeInitializeScreen
 * chooses the layout from three inputs: whether an account is stored, whether
 * ApplicationManager.IsJpApp is true, and the paid-coin count in DATAPOOL.ROOT.goodbye.
 * InitializeScreen then uses that layout to show or blank the refund button, the refund text and
 * the coin texts. It also sets the localized title and message and wires the refund-inquiry and
 * close buttons. If the data pool or its goodbye entry is missing, the layout keeps its serialized
 * default.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;


namespace Codex
{
    public class ServiceEndDialog : ScreenBase
    {
        [SerializeField]
        Button CloseButton;
        [SerializeField]
        Button AboutRefundButton;
        [SerializeField]
        Text TitleMessageText;
        [SerializeField]
        Text CoinPrefixText;
        [SerializeField]
        Text CoinNumText;
        [SerializeField]
        Text MessageText;
        [SerializeField]
        Text RefundText;

        [SerializeField]
        ServiceEnd_ViewType view_type = ServiceEnd_ViewType.NA_OR_NO_ACCOUNT;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            if (DATAPOOL.ROOT == null || DATAPOOL.ROOT.goodbye == null) yield break;
            // Only an account holder where IsJpApp is true gets a coin layout. For example,
            // hasPaidCoins of 120 gives HAVE_COIN, while 0 or less gives NO_COIN. Everyone else
            // gets NA_OR_NO_ACCOUNT.
            this.view_type = (PlayerPrefsData.hasAccount() && ApplicationManager.IsJpApp) ? (DATAPOOL.ROOT.goodbye.hasPaidCoins > 0 ? ServiceEnd_ViewType.HAVE_COIN : ServiceEnd_ViewType.NO_COIN) : ServiceEnd_ViewType.NA_OR_NO_ACCOUNT;
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            this.AboutRefundButton.SetActive(this.view_type == ServiceEnd_ViewType.HAVE_COIN);

            if(this.view_type != ServiceEnd_ViewType.HAVE_COIN){
                this.RefundText.text = string.Empty;
            }
            this.CoinNumText.text = (this.view_type == ServiceEnd_ViewType.HAVE_COIN) ? DATAPOOL.ROOT.goodbye.hasPaidCoins + "コイン" : "無し";

            if(this.view_type == ServiceEnd_ViewType.NA_OR_NO_ACCOUNT){
                // In NA_OR_NO_ACCOUNT, the prefix and the count are both set to a full-width
                // space, which overwrites the count written just above.
                this.CoinPrefixText.text = this.CoinNumText.text = "　";
            }

            this.TitleMessageText.text = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.END_A);

            this.MessageText.text = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.END_C);

            // エリクサー返金問い合わせ案内ダイアログ
            SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/AppStart/OtherContactDialog", false, (obj) =>
            {
                // The refund button's handler is attached only after the inquiry dialog prefab
                // finishes loading, so clicks before then open nothing.
                this.AboutRefundButton.OnClickAsObservable().SelectMany(_ =>
                {
                    // NOTE : screen_idを0に設定すると現在のScreenIdを参照してしまうため1以上に設定する
                    return ScreenManager.Instance.ShowDialog(obj, ((int)ScreenIdsAdditional.SERVICE_REFUND_ATTENTION_DIALOG).ToString());
                })
                       .Subscribe().AddTo(this.gameObject);
            });

            this.CloseButton.OnClickAsObservableOnce().Do(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            })
                .Subscribe().AddTo(this.gameObject);

        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        private enum ServiceEnd_ViewType
        {
            HAVE_COIN, NO_COIN, NA_OR_NO_ACCOUNT
        }
    }
}
