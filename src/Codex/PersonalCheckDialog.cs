/*
 * Previews merging two guardians' reincarnation counts and the personality the merge unlocks.
 * BeforeInitializeScreen takes a PlayerGuardianInfo array from Argument, which needs at least two
 * entries. CreateScreen then fills in the before and after counts, the new personality, the
 * gear-unlock notice and the lock state. OnClickButtonsAsObservable reports the final choice, with
 * an extra warning step when the merged count passes the cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    //性格解放のダイアログ
    public class PersonalCheckDialog : ScreenBase
    {
        //最大転生回数
        private const int MAX_REBORN_COUNT = 100;


        [SerializeField]
        private Text BeforeNum;

        [SerializeField]
        private Text AfterNum;

        [SerializeField]
        private Text MaxCount;

        [SerializeField]
        private Text TypeName;

        [SerializeField]
        private Text TypeFlaver;

        [SerializeField]
        private Button CancelButton;

        [SerializeField]
        private Button DecideButton;

        [SerializeField] Button decideLockButton;
        [SerializeField] Text GearUnlock;

        //守護獣の情報
        PlayerGuardianInfo[] guardianInfo;

        //合成した時の新しいランク
        int afterRebornCntEntity;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            guardianInfo = Argument as PlayerGuardianInfo[];

            CreateScreen();

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        private void CreateScreen()
        {
            //合成すると何ランクになるのか
            afterRebornCntEntity = guardianInfo[0].RebornCountRP.Value + guardianInfo[1].RebornCountRP.Value + 1;
            //ランクは最大値で止める
            int afterRebornCount = Mathf.Min(6, afterRebornCntEntity);

            //新しいランクを取得
            var newALLPersonals =
                DATAPOOL.ROOT.Personalitybonus
               .Select(x => x.Value)
               .Where(xx => xx.reincarnation <= afterRebornCount);

            // The uncapped count is the two counts plus one, e.g. 3 + 4 + 1 = 8, shown as Min(6,
            // 8) = 6. The chosen personality is the last entry, in table order, whose
            // reincarnation is at or below that value, and the code expects at least one entry to
            // qualify.
            var newPersonal = newALLPersonals.LastOrDefault();

            //ギア解放するかどうか
            if (IsGearUnlock(this.guardianInfo[0], afterRebornCount))
            {
                GearUnlock.SetActive(true);
            }

            //変更前のランク
            BeforeNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_STATUS_E_01, guardianInfo[0].RebornCountRP.Value);
            //変更後のランク最大が100なので、そのための記述
            //だが、最大値は跨げば6なので、見かけ上は形だけ
            if (afterRebornCount >= MAX_REBORN_COUNT)
            {
                AfterNum.color = new Color32(255, 244, 128, 255);
                AfterNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_STATUS_E_01, "<color=\"#FFF480FF\">" + afterRebornCount + "</color>");
            }
            else
            {
                AfterNum.color = Color.white;
                AfterNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_STATUS_E_01, afterRebornCount);
            }

            //次に選んだ
            TypeName.text = newPersonal.name;

            //説明
            TypeFlaver.text = newPersonal.explain;

            // The dialog locks when the player's reincarnation count is below the capped count. In
            // that case the decide button is disabled and the lock button is shown instead.
            var rebornCount = DATAPOOL.ROOT.playerskill.ReincarnationCount();

            //解放が足りなければロック
            var isLock = DATAPOOL.ROOT.playerskill != null ?
                rebornCount < afterRebornCount
                : false;

            //決定ボタンを効かないようにする
            DecideButton.interactable = !isLock;
            //解放枠
            decideLockButton.gameObject.SetActive(isLock);

            // OnClickAsObservableOnce combined with RepeatUntilDestroy resubscribes after each
            // tap. Every tap therefore opens the player-skill lock dialog for sid 4 at the current
            // step plus one, until this object is destroyed.
            decideLockButton.OnClickAsObservableOnce()
                .SelectMany(_ =>
                {
                    var lockLv = DATAPOOL.ROOT.playerskill.step.FirstOrDefault(s => s.sid == 4).step;

                    var type = PlayerSkillExtension.LockDialog(DATAPOOL.ROOT.playerskill, 4, lockLv + 1);

                    return type;
                }).RepeatUntilDestroy(this).Subscribe().AddTo(this);
        }


        /// <summary>
        /// Emits once: true to go ahead, false on cancel or on a declined warning.
        /// </summary>
        public IObservable<bool> OnClickButtonsAsObservable()
        {
            return
                DecideButton.OnClickAsObservable().Select(_ => true)
                    .Merge(CancelButton.OnClickAsObservable().Select(_ => false))

                    //tap後にダイアログを消す
                    .FirstOrDefault()
                    .SelectMany(b =>
                    {

                        // The first tap closes this dialog before any warning dialog opens.
                        SingletonBase<ScreenManager>.Instance.CloseDialog();

                        // The check uses the uncapped count, so 3 + 4 + 1 = 8 exceeds 6 and a
                        // decide tap first shows the maximum warning. That result is true unless
                        // the negative button was pressed. A cancel, or a count of 6 or less,
                        // passes the tap's value straight through.
                        if (afterRebornCntEntity > 6)
                        {
                            if (b)
                            {
                                var type = ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.REBORN_MAX_WARNING)
                                    .Do(_ =>
                                    {
                                        SingletonBase<ScreenManager>.Instance.CloseDialog();
                                    })
                                    .Select(db => db != DialogButton.NegativeButton);

                                return type;
                            }
                        }

                        return Observable.Return(b);
                    });
        }

        //ギアを解放するのかどうかを調べる関数
        private bool IsGearUnlock(PlayerGuardianInfo nowInfo, int afterRebornCount)
        {
            //下半身ギアが未解放であり、次の解放数に合致した
            if (!nowInfo.IsLegGearOpen && nowInfo.LegGearOpenNum <= afterRebornCount)
            {
                return true;
            }

            //上半身ギアが未解放であり、次の解放数に合致した
            if (!nowInfo.IsOtherGearOpen && nowInfo.OtherGearOpenNum <= afterRebornCount)
            {
                return true;
            }

            // True when either the leg gear or the other gear is still closed and its open
            // threshold is at or below the capped count, e.g. a threshold of 4 with a count of 6.
            return false;
        }
    }
}
