/*
 * Shows the personality a guardian has gained, plus a gear-unlock notice when flagged. The caller
 * passes a PersonalSelectInfo as Argument. BeforeInitializeScreen wires the cancel and detail
 * buttons, and onBackPressed handles the back key. For guardians whose reincarnation count is 6 or
 * more, leaving the dialog also sends a back press to the screen manager.
 */
using UnityEngine;
using System.Collections;
using Datapool.Staticdata;
using UnityEngine.ScreenManagement;
using System.Linq;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    //性格選択ダイアログで使う情報
    public class PersonalSelectInfo
    {
        public Personalitybonus pBonus;

        public PlayerGuardianInfo pInfo;

        //ギアを解放するかどうか
        public bool pIsUnlockGear;
        public PersonalSelectInfo(Personalitybonus bonus,PlayerGuardianInfo info , bool isUnlockGear)
        {
            pInfo = info;
            pBonus = bonus;
            pIsUnlockGear = isUnlockGear;
        }
    }

    /// <summary>
    /// 性格選択ダイアログ
    /// </summary>
    public class PersonalSelectDialog : ScreenBase
    {
        [SerializeField]
        private Text TypeName;

        [SerializeField]
        private Text TypeFlaver;

        [SerializeField]
        private Button cancel;

        [SerializeField]
        private Button OpenDetail;

        [SerializeField]
        private Text GearUnlock;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {

            var info = Argument as PersonalSelectInfo;
            // Each button stream fires at most once; after merging, whichever button is tapped
            // decides what happens.
            var cancelStream = cancel.OnClickAsObservableOnce().Select(_ => false);
            var openStream = OpenDetail.OnClickAsObservableOnce().Select(_ => true);
            //性格詳細へのリンク
            cancelStream.Merge(openStream)
                .Subscribe(result =>
                {
                    if (result)
                    {
                        //限界突破後なら履歴を整理して詳細へ
                        if (info.pInfo.RebornCountRP.Value >= 6)
                        {
                            SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(true);
                            // For counts of 6 or more, the screen is blacked out while
                            // SetNextScreenRemoveHistory(27, 21) runs. Screen 25 is then pushed
                            // with the guardian detail settings, and the black view is cleared.
                            // Below 6, the detail screen is pushed directly.
                            SingletonBase<ScreenManager>.Instance.SetNextScreenRemoveHistory(27, 21).SelectMany(_ =>
                            {
                                return SingletonBase<ScreenManager>.Instance.PushScreen(25, new GuardianDetailScreen.GuardianDetailSetting(info.pInfo, false));
                            }).Do(_ =>
                            {
                                SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                            }).StartAsCoroutine();
                        }
                        else
                        {
                            SingletonBase<ScreenManager>.Instance.PushScreen(25, new GuardianDetailScreen.GuardianDetailSetting(info.pInfo, false)).StartAsCoroutine();
                        }
                    }
                    else
                    {
                        // Cancel closes the dialog first. For counts of 6 or more it then also
                        // sends a back press to the screen manager.
                        SingletonBase<ScreenManager>.Instance.CloseDialog();
                        //限界突破後なら次へ行く
                        if (info.pInfo.RebornCountRP.Value >= 6)
                        {
                            SingletonBase<ScreenManager>.Instance.OnBackPressed();
                        }
                    }
                })
                //画面が消えたら消える
                .AddTo(this.gameObject);

            TypeName.text = info.pBonus.name;

            //説明
            TypeFlaver.text = info.pBonus.explain;

            if (info.pIsUnlockGear)
            {
                this.GearUnlock.SetActive(true);
            }

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        /// <summary>
        /// Mirrors cancel: for counts of 6 or more, the manager's back press runs before the base
        /// handling.
        /// </summary>
        public override void onBackPressed()
        {
            var info = Argument as PersonalSelectInfo;

            //限界突破後なら次へ行く
            if (info.pInfo.RebornCountRP.Value >= 6)
            {
                SingletonBase<ScreenManager>.Instance.OnBackPressed();
            }

            base.onBackPressed();
        }

    }//end of class
}//end of namespace
