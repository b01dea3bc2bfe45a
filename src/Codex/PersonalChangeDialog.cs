/*
 * Shows a confirmation dialog for replacing a guardian's personality. The caller passes a
 * PersonalChangeDialogInfo as the screen Argument. BeforeInitializeScreen stores it, and SetData
 * shows the current personality, found by the guardian's PersonalId, beside the proposed one.
 * onClickButton then reports the outcome once.
 */
using UnityEngine;
using System.Collections;
using Datapool.Staticdata;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

namespace Codex
{
    public class PersonalChangeDialogInfo
    {
        public PlayerGuardianInfo guardian;

        //上書き後の性格
        public Personalitybonus personalBonus;

        //変えた後の性格情報
        public PersonalChangeDialogInfo(PlayerGuardianInfo p , Personalitybonus bonus)
        {
            guardian = p;
            personalBonus = bonus;
        }
    }

    public class PersonalChangeDialog : ScreenBase
    {
        [SerializeField]
        private Text texBeforeName;

        [SerializeField]
        private Text texBeforeDetail;

        [SerializeField]
        private Text texAfterName;

        [SerializeField]
        private Text texAfterDetail;

        [SerializeField]
        private Button decideButton;

        [SerializeField]
        private Button cancelButton;

        //ダイアログに渡す情報を持っている
        PersonalChangeDialogInfo dialogInfo;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // SetData dereferences this right away, so callers must pass a
            // PersonalChangeDialogInfo as Argument.
            dialogInfo = Argument as PersonalChangeDialogInfo;

            SetData();

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        public void SetData()
        {
            //元々の性格
            var beforePersonal = DatapoolFinderEx.findById<Personalitybonus, int>(DATAPOOL.ROOT.Personalitybonus, dialogInfo.guardian.PersonalId);

            //上書き前のを反映
            texBeforeName.text = beforePersonal.name;
            texBeforeDetail.text = beforePersonal.explain;

            //上書き後のを反映
            texAfterName.text = dialogInfo.personalBonus.name;
            texAfterDetail.text = dialogInfo.personalBonus.explain;


        }

        //IObservableでintを返す
        public IObservable<int> onClickButton()
        {
            //決定ボタンが押されたらPersonalityBonusのIDを返す
            //キャンセルが押されたら-1を返す
            return decideButton.OnClickAsObservable().Select(_ => dialogInfo.personalBonus.ID)
                 .Merge(cancelButton.OnClickAsObservable().Select(_ => -1))//デフォルトを-1にする

                 //tap後にダイアログを消す
                 .FirstOrDefault().Do(_ =>
                 {
                     // Only the first tap is taken, and the dialog closes on it. The Where then
                     // drops cancel's -1, so subscribers receive the decided ID (for example 7)
                     // and nothing at all on cancel; a bonus whose ID were -1 would be dropped the
                     // same way.
                     SingletonBase<ScreenManager>.Instance.CloseDialog();
                 }).Where(id => id != -1);//-1は消す
        }
    }
}//end of namespace
