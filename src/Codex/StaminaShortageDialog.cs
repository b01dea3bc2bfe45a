/*
 * Dialog shown when stamina runs short, offering a coin purchase defined by shop entry 11. Before
 * the screen initializes, it fills in the held coin count, the cost, and a message built from the
 * cost and the maximum stamina. InitializeScreen then wires the buttons. Deciding with enough
 * coins sends a coin-use request, refreshes the header coin count, plays a stamina count-up and
 * shows a completion dialog. With too few coins it shows a shortage dialog instead. Either path
 * closes this dialog with CloseDialog(true) once the follow-up dialog finishes.
 */
using System.Collections;
using UniRx;
using UnityEngine.UI;
using Codex.CountUp;
using Codex.shop;

namespace Codex
{
   
    public class StaminaShortageDialog : ScreenBase
    {
        [UnityEngine.SerializeField]
        UnityEngine.UI.Button DecideButton;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Button CancelButton;
        [UnityEngine.SerializeField]
        Text HaveNum;
        [UnityEngine.SerializeField]
        Text UseNum;
        [UnityEngine.SerializeField]
        Text HaveSufix;
        [UnityEngine.SerializeField]
        Text UseSufix;
        [UnityEngine.SerializeField]
        Text Message;

        protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
        {
            var coinData = ShopExtensions.getShop_sell(11);

            HaveNum.text = UserData.Coin().ToString();
            UseNum.text = coinData.coin_use.ToString();
            Message.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.SHOP_DIALOG_M_01, coinData.coin_use, SingletonBase<StaminaManager>.Instance.MaxStamina);

            // Outside the JP app both unit suffix texts are blanked, leaving only the numbers.
            if(!ApplicationManager.IsJpApp)
            {
                HaveSufix.text = UseSufix.text = string.Empty;
            }

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            var coinData = ShopExtensions.getShop_sell(11);

            CancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo(gameObject);

            // Captured once when the screen initializes, so the count-up starts from the stamina
            // held when the dialog opened and runs to the userdata value after the request.
            int beforeStamina = SingletonBase<StaminaManager>.Instance.CurrentStamina.Value;

            //選択肢
            DecideButton.onClickAsObservableSelf().Subscribe(_ =>
            {
                // The coin check is made on the client before any request is sent; holding exactly
                // the cost counts as enough.
                if (UserData.Coin() >= coinData.coin_use)
                {
                    ObservableJRpc.UseCoinRequest(coinData.ID).SelectMany(__ =>
                    {
                        SingletonBase<ScreenManager>.Instance.UpdateHeaderStatusCointNum();

                        var dialog = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, 22);

                        //UpdateStatusEffect 実行
                        CountUpSetting[] countUpSetting =
                        {
                            new CountUpSetting(beforeStamina, DATAPOOL.ROOT.userdata.ap.current, STATUS_UPDATE_EFFECT.STAMINA, 0,0),
                        };
                        // Started without being awaited, so the count-up plays while the
                        // completion dialog is opening.
                        SingletonBase<ScreenManager>.Instance.UpdateStatusEffect(countUpSetting).StartAsCoroutine();

                        //コイン消費完了のダイアログ
                        return ObservableDialog.Create(dialog).Do(end =>
                        {
                            SingletonBase<ScreenManager>.Instance.CloseDialog(true);
                        });
                    }).StartAsCoroutine();
                }
                else
                {
                    var dialog = DatapoolFinderEx.findById<Datapool.Staticdata.Dialogcommon, int>(DATAPOOL.ROOT.Dialogcommon, 16);

                    var observable = ObservableDialog.Create(dialog, TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.SHOP_A_04)).Publish().RefCount();
                    observable.StartAsCoroutine((result) =>
                    {
                        SingletonBase<ScreenManager>.Instance.CloseDialog(true);
                    });
                }
            }).AddTo(gameObject);

            // base.InitializeScreen runs only after both button subscriptions are in place.
            base.InitializeScreen();
        }
    }
}
