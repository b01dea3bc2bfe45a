/*
 * Drives a guardian status panel. SetData binds the guardian's reactive values to the text fields
 * and sizes the experience gauge. The coroutines then play tweened count-ups when an item raises a
 * stat, when experience pushes the level up, or after evolution. While an effect runs, effectTime
 * blocks the reactive bindings so the tweens alone write the texts. CancelList gathers the DOTween
 * tweens so SkipProduction can finish them and jump to the end. UseScrollResult records
 * beforeExp/afterExp, which LevelUpEffect and SkipProduction read, and SetData must run first
 * because every other method reads gInfo.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using Unity.Linq;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Codex
{
	public class GuardianParam : Object2D
	{
		[SerializeField] private Text maxLevel;
		[SerializeField] private Text currentLevel;
		[SerializeField] private Image progresGauge;
		[SerializeField] private Text necessaryExp;

		[SerializeField] private GameObject resLevelUp;
		[SerializeField] private GameObject resUpEffect;
		[SerializeField] private GameObject posEffect;

		[SerializeField] private Text type;
		[SerializeField] private Text reinCount;
		[SerializeField] private Text addHp;
		[SerializeField] private Text maxHp;
		[SerializeField] private Text addLuck;
		[SerializeField] private Text maxLuck;
		[SerializeField] private Text addAtk;
		[SerializeField] private Text maxAtk;
		[SerializeField] private Text addDef;
		[SerializeField] private Text maxDef;
		[SerializeField] private Text addMatk;
		[SerializeField] private Text maxMatk;
		[SerializeField] private Text addMdef;
		[SerializeField] private Text maxMdef;

		[SerializeField] private Text bonusHp;
		[SerializeField] private Text bonusLuck;
		[SerializeField] private Text bonusAtk;
		[SerializeField] private Text bonusDef;
		[SerializeField] private Text bonusMatk;
		[SerializeField] private Text bonusMdef;

		[SerializeField] private PlayerGuardianInfo gInfo;

		/// <summary>
		/// DOTween tweens started by this panel; SkipProduction finishes the incomplete ones and
		/// clears the list. The LeanTween count-ups in LevelUpParamEffect are not added here.
		/// </summary>
		private List<Tweener> CancelList = new List<Tweener>();
		private int effectCount;

		/// <summary>
		/// Experience before and after the scroll, written by UseScrollResult before any animation
		/// reads them.
		/// </summary>
		int afterExp;
		int beforeExp;
		/// <summary>
		/// Set by the skip click; each awaited step of LevelUpEffect checks it and stops early when
		/// it is true.
		/// </summary>
		private bool skipRequested;

		/// <summary>
		/// While true, the Where filters in SetData drop updates from the reactive properties, so
		/// the animation callbacks own the add/max texts.
		/// </summary>
		[SerializeField] private bool effectTime = false;


		/// <summary>
		/// Adds nothing; it just returns the base coroutine.
		/// </summary>
		protected override IEnumerator Start()
		{
			return base.Start();
		}

		public void SetEffectTime(bool effect)
		{
			effectTime = effect;
		}

		/// <summary>
		/// パラメーターを表示するデータを設定
		/// </summary>
		/// <param name="data"></param>
		public void SetData(PlayerGuardianInfo data)
		{
			gInfo = data;
			// Cap text carries its own slash, e.g. "/80", placed next to the current level.
			maxLevel.text = "/" + gInfo.sd.levelcap;
			gInfo.LevelStr(currentLevel);
			var all = gInfo.calclevel(gInfo.Exp);
			var need = gInfo.GetExp(gInfo.Level);
			// 次のレベルになるための必要な経験値をゲージの見た目を決める
			progresGauge.fillAmount = (float)all[1] / (float)all[2];
			necessaryExp.text = gInfo.RemainExpText();
			// AddTo(this) keeps each subscription until the component is destroyed, so calling
			// SetData again stacks another set of bindings on the same texts.
			gInfo.PersonalNameRP.SubscribeToText(type).AddTo(this);
			// A reborn count of exactly 6 shows "MAX"; any other count is formatted into a
			// localized string.
			gInfo.RebornCountRP.Select(v => v == 6 ? "MAX" : TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30, v)).SubscribeToText(reinCount).AddTo(this);
			// The filter reads effectTime at emission time, so values pushed during an effect are
			// dropped rather than queued.
			gInfo.AddHpRP.Where(_ => !effectTime).Select(v => AddParamText(v)).SubscribeToText(addHp).AddTo(this);
			gInfo.AddAtkRP.Where(_ => !effectTime).Select(v => AddParamText(v)).SubscribeToText(addAtk).AddTo(this);
			gInfo.AddMagAtkRP.Where(_ => !effectTime).Select(v => AddParamText(v)).SubscribeToText(addMatk).AddTo(this);
			gInfo.AddDefRP.Where(_ => !effectTime).Select(v => AddParamText(v)).SubscribeToText(addDef).AddTo(this);
			gInfo.AddMagDefRP.Where(_ => !effectTime).Select(v => AddParamText(v)).SubscribeToText(addMdef).AddTo(this);
			gInfo.AddLuckRP.Where(_ => !effectTime).Select(v => AddParamText(v)).SubscribeToText(addLuck).AddTo(this);

			gInfo.MaxHpRP.Where(_ => !effectTime).SubscribeToText(maxHp).AddTo(this);
			gInfo.MaxAtkRP.Where(_ => !effectTime).SubscribeToText(maxAtk).AddTo(this);
			gInfo.MaxDefRP.Where(_ => !effectTime).SubscribeToText(maxDef).AddTo(this);
			gInfo.MaxMagAtkRP.Where(_ => !effectTime).SubscribeToText(maxMatk).AddTo(this);
			gInfo.MaxMagDefRP.Where(_ => !effectTime).SubscribeToText(maxMdef).AddTo(this);
			gInfo.MaxLuckRP.Where(_ => !effectTime).SubscribeToText(maxLuck).AddTo(this);
		}

		/// <summary>
		/// Positive values get a plus sign, e.g. 12 gives "+12"; zero or negative gives an empty
		/// string.
		/// </summary>
		private string AddParamText(int param)
		{
			var s = param > 0 ? "+" + param : string.Empty;
			return s;
		}

		/// <summary>
		/// ステータスアップ演出専用
		/// </summary>
		/// <returns></returns>
		public IEnumerator UseItemEffectAsync(ItemStoneInfo useItem, int useNum, IObserver<Unit> observer,CancellationToken cancelToken)
		{
			// Raw total before clamping, e.g. EffPoint 5 with useNum 3 gives 15.
			var newValue = useItem.EffPoint * useNum;
			int startNum = 0;
			int endNum = 0;
			StatusUpEfect end = null;
			// The popup prefab is loaded once on demand and cached in the field, which
			// LevelUpParamEffect also reuses.
			if (resUpEffect == null)
			{
				CodexUtil.ELog(string.Format("resUpEffect is Null"));
				yield return AssetLoader.loadPrefab("StatusUpEffect").StartAsCoroutine(go =>
				{
					resUpEffect = go;
				});

			}
			
			// EffType 1–6 select HP, attack, defense, magic attack, magic defense and luck; any
			// other value leaves end null, so the method leaves at the check below with no effect.
			switch (useItem.EffType)
			{
				case 1:		//体力

					// Clamps the shown gain to the stat's room, e.g. 15 with AddMaxHp 10 shows 10.
					newValue = Mathf.Min(newValue, gInfo.AddMaxHp);
					end = addHp.gameObject.Add(resUpEffect).SafeAddComponent<StatusUpEfect>();
					if (end == null)
					{
						CodexUtil.ELog(string.Format("obj is Null ,[gameObject] {0}, [resUpEffect] {1}",addHp == null,resUpEffect == null));
					}
					
					end.setValue(newValue);

					// The tween counts back from the boosted value by the clamped gain: BoostHp 40
					// and gain 10 run 30→40 in 0.5s, with AddHPUpAnimation writing "+30" up to
					// "+40".
					endNum = gInfo.gd.BoostHp();
					startNum = endNum - newValue;
					CancelList.Add(DOVirtual.Float(startNum, endNum, 0.5f, AddHPUpAnimation));
					break;
				case 2:     //攻撃力

					newValue = Mathf.Min(newValue, gInfo.AddMaxAtk);
					end = addAtk.gameObject.Add(resUpEffect).SafeAddComponent<StatusUpEfect>();
					if (end == null)
					{
						CodexUtil.ELog(string.Format("obj is Null ,[gameObject] {0}, [resUpEffect] {1}", addAtk == null, resUpEffect == null));
					}
					end.setValue(newValue);

					endNum = gInfo.gd.BoostAtk();
					startNum = endNum - newValue;
					CancelList.Add(DOVirtual.Float(startNum, endNum, 0.5f, AddAtkUpAnimation));
					break;
				case 3:     //防御力

					newValue = Mathf.Min(newValue, gInfo.AddMaxDef);
					end = addDef.gameObject.Add(resUpEffect).SafeAddComponent<StatusUpEfect>();
					if (end == null)
					{
						CodexUtil.ELog(string.Format("obj is Null ,[gameObject] {0}, [resUpEffect] {1}", addDef == null, resUpEffect == null));
					}
					end.setValue(newValue);

					endNum = gInfo.gd.BoostDef();
					startNum = endNum - newValue;
					CancelList.Add(DOVirtual.Float(startNum, endNum, 0.5f, AddDefUpAnimation));
					break;
				case 4:     //魔攻

					newValue = Mathf.Min(newValue, gInfo.AddMaxMagAtk);
					end = addMatk.gameObject.Add(resUpEffect).SafeAddComponent<StatusUpEfect>();
					if (end == null)
					{
						CodexUtil.ELog(string.Format("obj is Null ,[gameObject] {0}, [resUpEffect] {1}", addMatk == null, resUpEffect == null));
					}
					end.setValue(newValue);

					endNum = gInfo.gd.BoostInt();
					startNum = endNum - newValue;
					CancelList.Add(DOVirtual.Float(startNum, endNum, 0.5f, AddMgkAtkUpAnimation));
					break;
				case 5:     //魔防

					newValue = Mathf.Min(newValue, gInfo.AddMaxMagDef);
					end = addMdef.gameObject.Add(resUpEffect).SafeAddComponent<StatusUpEfect>();
					if (end == null)
					{
						CodexUtil.ELog(string.Format("obj is Null ,[gameObject] {0}, [resUpEffect] {1}", addMdef == null, resUpEffect == null));
					}
					end.setValue(newValue);

					endNum = gInfo.gd.BoostMgr();
					startNum = endNum - newValue;
					CancelList.Add(DOVirtual.Float(startNum, endNum, 0.5f, AddMgkDefUpAnimation));
					break;
				case 6:     //幸運

					newValue = Mathf.Min(newValue, gInfo.AddMaxLuck);
					end = addLuck.gameObject.Add(resUpEffect).SafeAddComponent<StatusUpEfect>();
					if (end == null)
					{
						CodexUtil.ELog(string.Format("obj is Null ,[gameObject] {0}, [resUpEffect] {1}", addLuck == null, resUpEffect == null));
					}
					end.setValue(newValue);

					endNum = gInfo.gd.BoostLuck();
					startNum = endNum - newValue;
					CancelList.Add(DOVirtual.Float(startNum, endNum, 0.5f, AddLuckUpAnimation));
					break;
			}

			if(end == null)
			{
				yield break;
			}
			// When the popup finishes, Refresh re-pushes gInfo and effectTime is cleared so the
			// reactive bindings take over again; the subscription lives as long as this
			// GameObject.
			end.AnimationEndAsObservable().ForEachAsync(go =>
			{
				gInfo.Refresh();
				effectTime = false;
			}).Subscribe().AddTo(this.gameObject);
			
		}

		/// <summary>
		/// For each stat, compares its value at level-1 and level; only stats that rise get a popup
		/// and a 0.5s LeanTween count. GetComponent returns null if the prefab lacks StatusUpEfect.
		/// </summary>
		private IEnumerator LevelUpParamEffect(int level)
		{
			StatusUpEfect end = null;
			if (resUpEffect == null)
			{
				yield return AssetLoader.loadPrefab("StatusUpEffect").StartAsCoroutine((GameObject go) =>
				{
					resUpEffect = go;
				});

			}

			// Example: HpByLevel(9)=200 and HpByLevel(10)=215 show a popup of 15 and count maxHp
			// from 200 to 215.
			var before = gInfo.HpByLevel(level - 1);
			var after = gInfo.HpByLevel(level);
			int addValue = after - before;
			if (addValue > 0)
			{
				end = addHp.gameObject.Add(resUpEffect).GetComponent<StatusUpEfect>();
				end.setValue(addValue);
				LeanTween.value(end.gameObject, HPUpAnimation, before, after, 0.5f);
			}

			before = gInfo.AtkByLevel(level - 1);
			after = gInfo.AtkByLevel(level);
			addValue = after - before;
			if (addValue > 0)
			{
				end = addAtk.gameObject.Add(resUpEffect).GetComponent<StatusUpEfect>();
				end.setValue(addValue);
				LeanTween.value(end.gameObject, AtkUpAnimation, before, after, 0.5f);
			}

			before = gInfo.DefByLevel(level - 1);
			after = gInfo.DefByLevel(level);
			addValue = after - before;
			if (addValue > 0)
			{
				end = addDef.gameObject.Add(resUpEffect).GetComponent<StatusUpEfect>();
				end.setValue(addValue);
				LeanTween.value(end.gameObject, DefUpAnimation, before, after, 0.5f);
			}

			before = gInfo.MagAtkByLevel(level - 1);
			after = gInfo.MagAtkByLevel(level);
			addValue = after - before;
			if (addValue > 0)
			{
				end = addMatk.gameObject.Add(resUpEffect).GetComponent<StatusUpEfect>();
				end.setValue(addValue);
				LeanTween.value(end.gameObject, MgkAtkUpAnimation, before, after, 0.5f);
			}

			before = gInfo.MagDefByLevel(level - 1);
			after = gInfo.MagDefByLevel(level);
			addValue = after - before;
			if (addValue > 0)
			{
				end = addMdef.gameObject.Add(resUpEffect).GetComponent<StatusUpEfect>();
				end.setValue(addValue);
				LeanTween.value(end.gameObject, MgkDefUpAnimation, before, after, 0.5f);
			}

			before = gInfo.LuckByLevel(level - 1);
			after = gInfo.LuckByLevel(level);
			addValue = after - before;
			if (addValue > 0)
			{
				end = addLuck.gameObject.Add(resUpEffect).GetComponent<StatusUpEfect>();
				end.setValue(addValue);
				LeanTween.value(end.gameObject, LuckUpAnimation, before, after, 0.5f);
			}
		}
    
		/// <summary>
		/// Experience is applied and refreshed first, so gInfo already holds the final state; the
		/// animation only replays the change from beforeExp to afterExp.
		/// </summary>
		public IEnumerator UseScrollResult(ItemStoneInfo useItem, int useNum,IObserver<Unit> observer,CancellationToken cancelToken)
		{
			beforeExp = gInfo.Exp;
			gInfo.Exp += useItem.EffPoint * useNum;
			gInfo.Refresh();
			afterExp = gInfo.Exp;

			skipRequested = false;
			// The first left click during playback sets the skip flag, jumps the panel to its
			// final state and completes the observer itself.
			var skip = this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonDown(0))
				.Take(1)
				.Subscribe(_ =>
				{
					skipRequested = true;
					SkipProduction();
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
				});

			// With no experience change, nothing is animated and the observer completes at once.
			if (beforeExp != afterExp)
			{
				yield return Observable.FromCoroutine(() => LevelUpEffect(beforeExp, cancelToken)).StartAsCoroutine();
			}

			// Disposing stops later clicks from skipping; the flag check keeps OnNext/OnCompleted
			// from being sent a second time after a skip.
			skip.Dispose();
			if (skipRequested)
			{
				yield break;
			}
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		/// <summary>
		/// Kill(true) completes each tween so its last callback runs, then the texts are
		/// overwritten with values for the final level.
		/// </summary>
		private void SkipProduction()
		{
			CodexUtil.DLog(string.Format("EffectSkip"));
			foreach (var tween in CancelList)
			{
				if (tween != null && !tween.IsComplete())
				{
					tween.Kill(true);
				}
			}
			CancelList.Clear();
			effectTime = false;

			var beforesat = gInfo.calclevel(beforeExp);
			var aftersat = gInfo.calclevel(afterExp);
			var levelup = beforesat[0] - beforesat[0] > 0;
			float perTo = (float)aftersat[1] / (float)aftersat[2];

			progresGauge.fillAmount = perTo;
			// At the level cap the remaining experience shows 0; otherwise it is span minus
			// progress, e.g. 120-30 shows 90.
			var nextexp = aftersat[0] < gInfo.LevelCap ? aftersat[2] - aftersat[1] : 0;
			necessaryExp.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, nextexp);
			currentLevel.text = aftersat[0].ToString();
			// Writes the max-stat texts for the final level directly, replacing whatever the
			// cut-short count-ups last wrote.
			HPUpAnimation(gInfo.HpByLevel(aftersat[0]));
			AtkUpAnimation(gInfo.AtkByLevel(aftersat[0]));
			DefUpAnimation(gInfo.DefByLevel(aftersat[0]));
			MgkAtkUpAnimation(gInfo.MagAtkByLevel(aftersat[0]));
			MgkDefUpAnimation(gInfo.MagDefByLevel(aftersat[0]));
			LuckUpAnimation(gInfo.LuckByLevel(aftersat[0]));
		}


		/// <summary>
		/// Animates one level step, then calls itself for the next step, so a multi-level gain
		/// plays as a chain of gauge fills.
		/// </summary>
		private IEnumerator LevelUpEffect(int startExp, CancellationToken cancelToken)
		{
			if (cancelToken.IsCancellationRequested || skipRequested)
			{
				yield break;
			}
			var levelset = gInfo.calclevel(startExp);
			var afterset = gInfo.calclevel(afterExp);

			CodexUtil.DLog($"levelupeffect startexp = {startExp}\n levelset = {levelset.toString()}\n afterset = {afterset.toString()}");

			// On a level gain the gauge fills only to 1 for this step; otherwise to the final
			// ratio. Example: level 5 at 30/120 heading for level 7 tweens 0.25→1.
			var levelup = afterset[0] - levelset[0] > 0;
			float perFrom = (float)levelset[1] / (float)levelset[2];
			float perTo = levelup ? 1f : (float)afterset[1] / (float)afterset[2];

			var expUp = DOVirtual.Float(perFrom, perTo, 1f, v => { progresGauge.fillAmount = v; }).SetEase(Ease.OutQuart);
			CancelList.Add(expUp);

			// The wait also returns when SkipProduction completes the tween, after which the skip
			// check ends the chain.
			yield return expUp.WaitForCompletion();

			if (cancelToken.IsCancellationRequested || skipRequested)
			{
				yield break;
			}

			if (levelup)
			{
				var nextlevel = levelset[0] + 1;                //レベルアップ処理
				// The next level's requirement is the gap between its table entry and the current
				// one; at the cap it is 0, which also stops the recursion below.
				var nextexp = nextlevel != gInfo.LevelCap ? gInfo.ExpTable()[nextlevel] - gInfo.ExpTable()[levelset[0]] : 0;
				necessaryExp.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, nextexp);
				// The level-up effect is created under posEffect before the stat popups play.
				var effect = posEffect.Add(resLevelUp);
				currentLevel.text = nextlevel.ToString();

				yield return Observable.FromCoroutine(() => LevelUpParamEffect(nextlevel)).StartAsCoroutine();

				yield return new WaitForSeconds(0.8f);

				if (cancelToken.IsCancellationRequested || skipRequested)
				{
					yield break;
				}

				if (nextexp > 0)                                 //次のレベルもレベルあげ処理
				{
					// The next step restarts from the table entry for levelset[0]; the chain ends
					// when a step shows no level gain, nextexp is 0, or cancel or skip is set.
					yield return Observable.FromCoroutine(() => LevelUpEffect(gInfo.ExpTable()[levelset[0]],cancelToken)).StartAsCoroutine();
					if (cancelToken.IsCancellationRequested || skipRequested)
					{
						yield break;
					}
				}
			}
			else
			{
				// Without a level gain, the remaining-experience text counts over 0.4s; this tween
				// is not awaited.
				CancelList.Add(DOVirtual.Float(levelset[2], afterset[2] - afterset[1], 0.4f, v =>
				{
					necessaryExp.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, (int)v);
				}));
			}
			// Each nested call clears the flag as it returns, so the outer calls clear it again.
			effectTime = false;
		}

		/// <summary>
		/// ステ表示中、表示させたい情報の文字列とアニメーションを入れておく
		/// 
		/// ステータスが沢山あると可読性がちょっと落ちるかもしれない
		/// 
		/// </summary>
		private void HPUpAnimation(float num)
		{
			maxHp.text = ((int)num).ToString();
		}
		private void AddHPUpAnimation(float num)
		{
			addHp.text = AddParamText((int)num);
		}
		private void AtkUpAnimation(float num)
		{
			maxAtk.text = ((int)num).ToString();
		}
		private void AddAtkUpAnimation(float num)
		{
			addAtk.text = AddParamText((int)num);
		}
		private void DefUpAnimation(float num)
		{
			maxDef.text = ((int)num).ToString();
		}
		private void AddDefUpAnimation(float num)
		{
			addDef.text = AddParamText((int)num);
		}
		private void MgkAtkUpAnimation(float num)
		{
			maxMatk.text = ((int)num).ToString();
		}
		private void AddMgkAtkUpAnimation(float num)
		{
			addMatk.text = AddParamText((int)num);
		}
		private void MgkDefUpAnimation(float num)
		{
			maxMdef.text = ((int)num).ToString();
		}
		private void AddMgkDefUpAnimation(float num)
		{
			addMdef.text = AddParamText((int)num);
		}
		private void LuckUpAnimation(float num)
		{
			maxLuck.text = ((int)num).ToString();
		}
		private void AddLuckUpAnimation(float num)
		{
			addLuck.text = AddParamText((int)num);
		}

		/// <summary>
		/// The reborn count is clamped to 6 for the bonus maths; the texts are filled either way,
		/// but they show only for rarity 5 or more, fewer than 6 reborns, and not IsEvolto5.
		/// </summary>
		public void RebornBonusText(int rebornNum)
		{
			var levelTemp = Mathf.Min(rebornNum, 6);
			// The chained assignment gives all six bonus texts the same visibility.
			bonusMdef.enabled =
				bonusMatk.enabled =
					bonusDef.enabled =
						bonusAtk.enabled =
							bonusLuck.enabled =
								bonusHp.enabled = gInfo.Rarity >= 5 && gInfo.RebornCountRP.Value < 6 && !gInfo.IsEvolto5;
			bonusHp.text = "+" + gInfo.CalBonusHp(levelTemp);
			bonusLuck.text = "+" + gInfo.CalBonusLuck(levelTemp);
			bonusAtk.text = "+" + gInfo.CalBonusAtk(levelTemp);
			bonusDef.text = "+" + gInfo.CalBonusDef(levelTemp);
			bonusMatk.text = "+" + gInfo.CalBonusMatk(levelTemp);
			bonusMdef.text = "+" + gInfo.CalBonusMdef(levelTemp);
		}
		/// <summary>
		/// Sets the bonus texts' visibility directly, with none of the checks in RebornBonusText.
		/// </summary>
		public void RebornBonusTextSetActive(bool enable)
		{
			bonusMdef.enabled =
				bonusMatk.enabled =
					bonusDef.enabled =
						bonusAtk.enabled =
							bonusLuck.enabled =
								bonusHp.enabled = enable;

		}

		# region Evolution パラメーターの増える演出

		/// <summary>
		/// パラメーターの増える演出
		/// </summary>
		public IEnumerator CountUpParam(int[] before, PlayerGuardianInfo after)
		{
			CancelList.Add(DOVirtual.Float(before[0], after.MaxHp + 1, 0.5f, HPUpAnimation)
				.OnComplete(() => { HPUpAnimation(after.MaxHp); }));
			CancelList.Add(DOVirtual.Float(before[1], after.MaxLuck + 1, 0.5f, LuckUpAnimation)
				.OnComplete(() => { LuckUpAnimation(after.MaxLuck); }));
			CancelList.Add(DOVirtual.Float(before[2], after.MaxAtk + 1, 0.5f, AtkUpAnimation)
				.OnComplete(() => { AtkUpAnimation(after.MaxAtk); }));
			CancelList.Add(DOVirtual.Float(before[3], after.MaxDef + 1, 0.5f, DefUpAnimation)
				.OnComplete(() => { DefUpAnimation(after.MaxDef); }));
			CancelList.Add(DOVirtual.Float(before[4], after.MaxMagAtk + 1, 0.5f, MgkAtkUpAnimation)
				.OnComplete(() => { MgkAtkUpAnimation(after.MaxMagAtk); }));
			CancelList.Add(DOVirtual.Float(before[5], after.MaxMagdef + 1, 0.5f, MgkDefUpAnimation)
				.OnComplete(() => { MgkDefUpAnimation(after.MaxMagdef); }));
			// Waits for the tweens' duration instead of their completion, so callers resume when
			// the counts should be done.
			yield return new WaitForSeconds(0.5f);
		}

		#endregion

		/// <summary>
		/// Drops the cached popup prefab reference before the base cleanup.
		/// </summary>
		protected override void OnDestroy()
		{
			resUpEffect = null;
			base.OnDestroy();
		}
	}
}
