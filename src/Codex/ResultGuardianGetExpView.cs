/*
 * Shows one guardian's exp gain on the result screen. Set stores the guardian data and draws the
 * starting state: thumbnail, level texts, and a bar filled to current exp over this level's
 * requirement, or over extraExpMax at max level. StartExpEarnAnimationAsync then reads that stored
 * data, so Set must run first. The animation subtracts each level's requirement from a running
 * total. While the total stays positive, it fills the bar, raises the level and plays level-up and
 * new-ability effects. At max level it plays reward item effects instead, and it ends on a partly
 * filled bar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UniRx;
using AdventCalendar;
using Unity.Linq;
using SampleClass;

namespace Codex {
  public class ResultGuardianGetExpView : Object2D {
    /// <summary>
    /// Sound effect id, loaded before the animation and played on every bar tween update.
    /// </summary>
    const int BarSE = 221;
    [SerializeField]Image thumbnailImage;
    [SerializeField]Image expbonusShitaji;
    [SerializeField]Text expbonusText;
    [SerializeField]Text nextlevelText;
    [SerializeField]Text nextlevelexpText;
    [SerializeField]Text getexpText;
    [SerializeField]Image expBar1;
    [SerializeField]Image expBar2;
    [SerializeField]GameObject extraBonusLayout;
    [SerializeField]Text nowLvText;
	[SerializeField]Text maxLvText;
    [SerializeField]Text guardianNameText;
    private ResultPlayerGuardianData playerData;
    public void Set( ResultPlayerGuardianData g, float expBonusMag, bool expBonus ){
      playerData = g;
      SetActive(true);
      // When expBonus is false the bonus text is left unchanged.
      if (expBonus) {
        expbonusText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_D_04, expBonusMag );
      }
      float progress = 0;
      // At max level the bar switches to the exp3/exp4 sprites and measures progress against
      // extraExpMax instead of the level requirement.
      if( g.isLevelMax ){
        expBar1.sprite = SpriteLoader.loadSprite("result_guardian_exp3");
        expBar2.sprite = SpriteLoader.loadSprite("result_guardian_exp4");
        nextlevelText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_D_06 );

        progress = g.exp / g.extraExpMax;
      } else {
        nextlevelText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_C_06 );
        progress = g.exp / g.sdata.ToExpSub(g.level);
      }
      expBar1.fillAmount = progress;
      expBar2.fillAmount = progress;

      thumbnailImage.sprite = g.thumbnail();
      thumbnailImage.material = g.sdata.Material();
      nextlevelexpText.text = g.nextlevel_exp.ToString ();
      // The gained exp text starts at "+0" and is counted up by the animation.
      getexpText.text = GetExpStr( 0 );
	  nowLvText.text = g.level.ToString();
	  maxLvText.text = $"/{g.maxLevel}";
      guardianNameText.text = g.name;
    }

    private string GetExpStr( int exp ) {
      return $"+{exp}";
    }

    public IObservable<Unit> StartExpEarnAnimationAsync(GameObject extraItemRes, GameObject levelupRes, GameObject abilityRes)
    {
      return Observable.FromCoroutine(() => StartExpEarnAnimation(extraItemRes, levelupRes, abilityRes));
    }

    private IEnumerator StartExpEarnAnimation(GameObject extraItemRes, GameObject levelupRes, GameObject abilityRes)
    {
      // The bar sound effect must be loaded before any tween can play it.
      yield return SingletonBase<SePlayer>.Instance.LoadAsync(BarSE).StartAsCoroutine();
      int level = playerData.level;
      float exp = playerData.exp;
      float levelExp = playerData.sdata.ToExpSub(level);
      // A zero requirement means there is no next level, so extraExpMax is used as the bar's full
      // length.
      if( levelExp == 0 ){
        levelExp = playerData.extraExpMax;
      }
      // Starting fill fraction, e.g. exp 30 of levelExp 120 gives 0.25.
      float fromValue = exp / levelExp;
      // Running total of current plus gained exp. Each pass subtracts one level requirement. For
      // example, exp 30 with getExp 200 gives 230; minus 120 leaves 110, so the level completes.
      // Minus the next requirement of 150 leaves -40, so the loop ends there.
      float getExp = playerData.getExp + exp;
      float plusexp = 0;
      float nextplusExp = 0;
      float nextlevelExp = playerData.nextlevel_exp;
      float nextlevelExpTo = nextlevelExp;
      float lastValue = 0;

      // The "+N" counter runs for 0.5 seconds alongside the loop rather than waiting for it.
      LTDescr expAction = LeanTween.value(this.gameObject, 0, playerData.getExp, 0.5f);
      expAction.setOnUpdate((float value) => {
                getexpText.text = GetExpStr((int)value);
            })
            .setOnComplete(() => {
                getexpText.text = "+" + playerData.getExp.ToString();
            });

            var remainExp = levelExp - exp;
            bool animEnd = false;
      do{
        // The requirement is re-read for the current level each pass. A zero triggers the
        // max-level sprites and the red next-level text.
        levelExp = playerData.sdata.ToExpSub(level);
        if( levelExp == 0 ){
          levelExp = playerData.extraExpMax;
          expBar1.sprite = SpriteLoader.loadSprite("result_guardian_exp3");
          expBar2.sprite = SpriteLoader.loadSprite("result_guardian_exp4");
          nextlevelText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_D_06 );
          nextlevelText.SetColor(new Color(1f,0.4f,0.39f));
        }
        getExp -= levelExp;
        remainExp = levelExp - exp;
        plusexp = nextplusExp;
        CodexUtil.DLog("name: " + playerData.name + ", nextplusExp: " + nextplusExp + ", getexp: " + getExp + ", levelExp : " + levelExp + ", exp " + exp + ", remainExp " + remainExp);
        // Adds the exp that lands in this pass: the rest of the level when it completes, or the
        // partial amount reached otherwise.
        nextplusExp += (getExp > 0) ? remainExp : (getExp + levelExp) - exp;
        // Each pass of the bar and counter tweens lasts between 1.1 and 1.5 seconds.
        var rand = UnityEngine.Random.Range(0.1f, 0.5f);
        // The first pass counts down from playerData.nextlevel_exp and later passes from the full
        // levelExp. The target is 0 when the level completes, or -getExp otherwise (40 for the -40
        // in the example above).
        nextlevelExp = (nextlevelExpTo != 0) ? playerData.nextlevel_exp : levelExp;
        nextlevelExpTo = (getExp > 0) ? 0 : -getExp;
        LTDescr nextExpTween = LeanTween.value(this.gameObject, nextlevelExp, nextlevelExpTo, 1f + rand);
        nextExpTween.setOnUpdate((float value) => {
                    nextlevelexpText.text = ((int)value).ToString();
                });
        if( getExp > 0 ){
          animEnd = false;

          // A completed level fills the bar from fromValue to full.
          LTDescr valueTween = LeanTween.value(this.gameObject, fromValue, 1, 1f + rand);
          valueTween.setOnUpdate((float value) => {
                    expBar1.fillAmount = value;
                    expBar2.fillAmount = value;
                    SingletonBase<SePlayer>.Instance.Play(BarSE);
                });

          //　次のレベル・exp取得分・最大なら経験値リストを表示する処理をまたず経験値バーが溜まるのを待つ
          yield return Observable.WhenAll(
            valueTween.OnCompleteAsync().Do((LTDescr a) => {
              animEnd = true;
              // Snaps both bars to exactly full once the tween ends.
              expBar1.fillAmount = 1;
              expBar2.fillAmount = 1;
            }),
            nextExpTween.OnCompleteAsync()
		  ).StartAsCoroutine();

          // Each following level starts from an empty bar.
          fromValue = 0;

          // At max level each reward item is added first in extraBonusLayout and played in turn.
          // Zeroing getExp ends the loop with a full bar.
          if( level >= playerData.maxLevel ){
            foreach( Datapool.Staticdata.CodexRewardData r_item in playerData.rewardItems ){
              ExtraItem extraItem = extraBonusLayout.gameObject.AddFirst(extraItemRes).GetComponent<ExtraItem>();
              extraItem.SetItemInCoroutine(r_item);
              yield return extraItem.onCompleteAsObservable().StartAsCoroutine();
            }
          lastValue = 1;
          getExp = 0;
          }
          else{
            // Below max level, the level rises and exp resets. The level-up effect is added on the
            // thumbnail, and each new ability's view plays in sequence.
            level += 1;
            exp = 0;
            thumbnailImage.gameObject.Add( levelupRes );
            foreach(var getAbi in playerData.sdata.GetNewAbility(level)) {
              var abilityView = this.gameObject.Add(abilityRes).GetComponent<GetAbilityView>();
              abilityView.SetView(getAbi);
              yield return abilityView.OnAnimationEnd().StartAsCoroutine();
            }
          }
          nowLvText.text = level.ToString();
        }else{
          // getExp is negative here, so levelExp + getExp is the exp reached in the final level.
          // For example, (150 - 40) / 150 gives about 0.73.
          lastValue = (levelExp + getExp) / levelExp;

          LTDescr value = LeanTween.value(this.gameObject,
            fromValue,
            lastValue,
            1f + rand);
          value.setOnUpdate((float expVal) => {
                    expBar1.fillAmount = expVal;
                    expBar2.fillAmount = expVal;
                    SingletonBase<SePlayer>.Instance.Play(BarSE);
                });
          yield return Observable.WhenAll(
            value.OnCompleteAsync(),
            nextExpTween.OnCompleteAsync()
          ).StartAsCoroutine();
        }
        }while(getExp > 0);
      // After expBar2 fades out, the texts and both bars are set to their final values so they do
      // not depend on tween timing.
      yield return LeanTween.alpha( expBar2.rectTransform, 0.0f, 0.3f ).setEase(LeanTweenType.easeOutQuart).OnCompleteAsync().StartAsCoroutine();
      getexpText.text = "+" + (int)playerData.getExp;
      nextlevelexpText.text = ((int)nextlevelExpTo).ToString();
      expBar1.fillAmount = lastValue;
      expBar2.fillAmount = lastValue;
    }

    public GameObject ExperienceShitaji(){
      return expbonusShitaji.gameObject;
    }
  }
}
