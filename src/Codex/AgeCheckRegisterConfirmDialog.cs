/*
 * Confirms the birth year and month chosen in the age check dialog and sends them to the server.
 * It reads a YearMonthParam from Argument, fills the message template with the year and month, and
 * wires the close and OK buttons. OK runs a coroutine that waits for the request, closes this
 * dialog, and may open the coin shop.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;
using Codex.shop;

namespace Codex
{
    public class AgeCheckRegisterConfirmDialog : ScreenBase
    {
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Text Message;

        /// <summary>
        /// Built by AgeCheckDialog. YearMonthStr is the "YYYY-MM" value sent to the server, and
        /// Year and Month are used only for the message text.
        /// </summary>
        public class YearMonthParam
        {
            public string YearMonthStr;
            public int Year;
            public int Month;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        private IEnumerator RegisterBirthInfo(string yearMonthStr)
        {
            // Waiting for the request to finish before closing means the people_get check below
            // sees the data as it is after the request.
            yield return ObservableJRpc.SetBirthInfo(yearMonthStr).StartAsCoroutine();
            ScreenManager.Instance.CloseDialog();
            // The coin shop opens only when people_get is present after the request. This dialog
            // is closing, so what follows is tied to the screen beneath it.
            if (DATAPOOL.ROOT.people_get != null)
            {
                ScreenManager.Instance.CurrentScreen.gameObject.OpenCoinShopScreen(ScreenManager.Instance.CurrentScreen.setting.screen_key);
            }
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // Both the OK handler and the message formatting read param, so Argument is expected
            // to be a YearMonthParam.
            YearMonthParam param = Argument as YearMonthParam;
            closeButton.OnClickAsObservable().Subscribe(_ => {
                ScreenManager.Instance.CloseDialog(false);
            }).AddTo(ScreenManager.Instance.CurrentScreen);

            okButton.OnClickAsObservable().Subscribe(_ => {
                // FromCoroutine lets the click handler return at once while the request runs, and
                // the subscription ends with the current screen.
                Observable.FromCoroutine(()=>RegisterBirthInfo(param.YearMonthStr)).Subscribe().AddTo(ScreenManager.Instance.CurrentScreen);
            }).AddTo(ScreenManager.Instance.CurrentScreen);

            Message.text = Message.text.FormatMessage(param.Year,param.Month);
            yield break;
        }

    }
}
