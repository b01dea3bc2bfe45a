/*
 * Lets the player choose how many of one stone item to use on a guardian, then reports that
 * choice. SetData must run before BeforeInitializeScreen, because the reactive chains built there
 * read itemStoneInfo as soon as they subscribe. The selected count lives in selectNumRP. Every
 * change recomputes the remaining stat headroom or experience, toggles the left, right and decide
 * buttons, and writes the count. The right and left buttons change the count within those limits,
 * and OnClickDecision turns the final count into a UseItemInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using Datapool.Generative;
using Datapool.Staticdata;

namespace Codex
{
	public class UseNumSelectDialog : ScreenBase
	{
		[SerializeField]
		private Image item;
		[SerializeField]
		private Text texItemName;
		[SerializeField]
		private Text remainingText;
		[SerializeField]
		private Text selectNum;
		[SerializeField]
		private Text haveItem;
		[SerializeField]
		private Button rightButton;
		[SerializeField]
		private Button leftButton;
		[SerializeField]
		private Button decideButton;
		[SerializeField]
		private Button cancelButton;

        /// <summary>
        /// Ceiling that the selected count times the item's effect points is measured against.
        /// InitText picks it from the guardian according to the item's effect type.
        /// </summary>
        private int maxNum;

        private int[] necessaryExps;

        private ItemStoneInfo itemStoneInfo;
        private PlayerGuardianInfo guardianInfo;

        private IntReactiveProperty selectNumRP = new IntReactiveProperty(0);
        private IntReactiveProperty remainStrength = new IntReactiveProperty();
        private IntReactiveProperty remainExp = new IntReactiveProperty();
        private IntReactiveProperty remainLevel= new IntReactiveProperty();
        /// <summary>
        /// True while the chosen total effect is still below maxNum, and always true for experience
        /// stones. It gates the right button.
        /// </summary>
        private ReactiveProperty<bool> IsStrengthParam;
        private ReactiveProperty<bool> IsLevelUpEnable = new ReactiveProperty<bool>(true);

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            decideButton.enabled = false;

            // Subscribing replays the current count of 0 at once, so itemStoneInfo must already be
            // set.
            IsStrengthParam = selectNumRP.Select(v => v * itemStoneInfo.EffPoint).Select(v => maxNum > v || itemStoneInfo.ExpStone()).ToReactiveProperty<bool>();

            // Four streams write the same remainingText, and the latest emission wins. For
            // experience stones, the Where filters decide which message shows.
            remainStrength.Select(v => TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PROVISIONAL_ID_02, v))
                .SubscribeToText(remainingText)
                .AddTo (this);

            remainExp.Where(v => v > 0)
                .Select(v => TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PROVISIONAL_ID_10, v))
                .SubscribeToText(remainingText)
                .AddTo (this);

            remainLevel.Where(v => v > 0)
                .Select(v => TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PROVISIONAL_ID_03, v))
                .SubscribeToText(remainingText)
                .AddTo (this);
            // At or below zero, the level-cap message replaces the level count.
            remainLevel.Where(v => v <= 0)
                .Select(v => TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PROVISIONAL_ID_04, v))
                    .SubscribeToText(remainingText)
                    .AddTo (this);
            
            // Experience stones: value is the experience still missing after the selection.
            // Example: maxNum 500, EffPoint 200 and count 3 give -100. The level reached from Exp
            // + 600 is then checked against LevelCap, and the right button shows only while that
            // level is under the cap.
            selectNumRP.Where(v => itemStoneInfo.ExpStone()).Select(v =>{
                int value =  maxNum - v * itemStoneInfo.EffPoint;
                remainExp.Value = value;
                if(value >0){
                    IsLevelUpEnable.Value = true;
                }else{
                    int level = guardianInfo.ToLevel(guardianInfo.Exp + v * itemStoneInfo.EffPoint);
                    // Forced notify refreshes the text even when the level count is unchanged,
                    // since a smaller count may have shown the experience message in between.
                    remainLevel.SetValueAndForceNotify(guardianInfo.LevelCap - level);
                    IsLevelUpEnable.Value = level < guardianInfo.LevelCap;
                }
                // The left button and decide need at least one selected. The right button needs
                // stock left and room to level.
                return new bct<bool, bool, string>(
                v > 0,
                v < itemStoneInfo.Num && IsLevelUpEnable.Value,
                v.ToString()
                );
                }
                ).Subscribe(
                    state => {
                        decideButton.enabled = state.leftBtn;
                        leftButton.gameObject.SetActive(state.leftBtn);
                        rightButton.gameObject.SetActive(state.rightBtn);
                        selectNum.text = state.useCount;
                    }
                ).AddTo (this);
            // Stat stones: remaining headroom is clamped at 0. Example: maxNum 30, EffPoint 10 and
            // count 3 give 0, which hides the right button.
            selectNumRP.Where(v => !itemStoneInfo.ExpStone()).Select(v =>{
                remainStrength.Value = Mathf.Max(0,maxNum -  v*itemStoneInfo.EffPoint);
                return new bct<bool,bool,string>(
                v > 0,
                v < itemStoneInfo.Num && remainStrength.Value > 0,
                v.ToString()
                );
                }
            ).Subscribe(
                state => {
                    decideButton.enabled = state.leftBtn;
                    leftButton.gameObject.SetActive(state.leftBtn);
                    rightButton.gameObject.SetActive(state.rightBtn);
                    selectNum.text = state.useCount;
            }
            ).AddTo(this);
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen ()
        {
            base.InitializeScreen ();

            // The ForEachAsync streams do nothing until they are subscribed here, and these
            // subscriptions end with the game object.
            RightButtonPressStream().Subscribe().AddTo (gameObject);

            LeftButtonPressStream().Subscribe().AddTo (gameObject);

            cancelButton.OnClickAsObservable().Subscribe (_ => {
                ScreenManager.Instance.CloseDialog (false);
            }).AddTo (gameObject);
        }

        private IObservable<Unit> RightButtonPressStream()
        {
            // Increments only while the effect is below maxNum and levelling is still possible.
            // For stat stones, IsLevelUpEnable keeps its initial true.
            return rightButton.OnPressingAsObservable()
                .Where(_ => IsStrengthParam.Value)
                .Where(_ => IsLevelUpEnable.Value)
                .ForEachAsync (_ => {
                    selectNumRP.Value += 1;
                });
        }

        private IObservable<Unit> LeftButtonPressStream()
        {
            // Never drops the count below 0.
            return leftButton.OnPressingAsObservable()
                .Where(_ => selectNumRP.Value > 0)
                .ForEachAsync(_ => selectNumRP.Value -= 1);
        }

        public void SetData(ItemStoneInfo data , PlayerGuardianInfo guardian)
        {
            necessaryExps = guardian.ExpTable();
            itemStoneInfo = data;
            guardianInfo = guardian;

            item.sprite = itemStoneInfo.sd.Sprite();
            item.material = itemStoneInfo.sd.Material();
            texItemName.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.PROVISIONAL_ID_01, data.Name, data.Explain, 0);
            // InitText reads both itemStoneInfo and guardianInfo, so it runs after both are
            // assigned.
            InitText();
            haveItem.text = "/" + data.Num.ToString();
        }

        private void InitText()
        {
            switch(itemStoneInfo.EffType){
                case (int)ItemStone.TABLE_TYPE.HP:
                    maxNum = guardianInfo.AddedMaxHp;
                    break;
                case (int)ItemStone.TABLE_TYPE.ATTACK:
                    maxNum = guardianInfo.AddedMaxAtk;
                    break;
                case (int)ItemStone.TABLE_TYPE.DEFENCE:
                    maxNum = guardianInfo.AddedMaxDef;
                    break;
                case (int)ItemStone.TABLE_TYPE.MAGIC_ATTACK:
                    maxNum = guardianInfo.AddedMaxMagAtk;
                    break;
                case (int)ItemStone.TABLE_TYPE.MAGIC_DEFENCE:
                    maxNum = guardianInfo.AddedMaxMagDef;
                    break;
                case (int)ItemStone.TABLE_TYPE.LUCK:
                    maxNum = guardianInfo.AddedMaxLuck;
                    break;
                // EXP and any unlisted effect type fall back to the guardian's NecessaryExp.
                case (int)ItemStone.TABLE_TYPE.EXP:
                default:
                    maxNum = guardianInfo.NecessaryExp;
                    break;
            }
        }

        public IObservable<UseItemInfo> OnClickDecision()
        {
            // The info is built at click time, so it carries whatever count is selected then.
            return decideButton
                .OnClickAsObservableOnce()
                .Select(
                    _ => {
                        UseItemInfo info = new UseItemInfo();
                        info.g_unique_id = guardianInfo.uniqueId;
                        info.item_id = itemStoneInfo.ID;
                        info.item_num = selectNumRP.Value;
                        return info;
                    }
                );
        }


	}
}
