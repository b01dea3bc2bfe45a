/*
 * Plays the reward-acquisition animation as a coroutine on TweenEffectBase: it loads and plays
 * sound effect 216, dims the background, animates the reward images, particle and flash, shows the
 * name and count text, then fades everything out and destroys its GameObject. SetItem fills the
 * two labels before StartAction runs. StartAction is an iterator, so it does nothing unless it is
 * started with StartCoroutine. Each stage waits through WaitTimeOrSkip, and some tweens are
 * started late with DelayStart so that they run alongside the stage instead of blocking it. Skip
 * hides SkipImage and then calls the base Skip.
 */
using Codex;
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{

  public class SubdueRewardAcquisition2 : TweenEffectBase
  {
    /// <summary>
    /// Sound effect ID that is loaded and then played at the start of StartAction.
    /// </summary>
    private const int SE_ID = 216;

    [SerializeField]
    Image getARewardImage;

    [SerializeField]
    Image getARewardEffectImage;

    [SerializeField]
    Image getARewardImageAdding;

    [SerializeField]
    Image getARewardFlashImage;

    [SerializeField]
    Image particleImage;

    [SerializeField]
    Text GetItemText;

    [SerializeField]
    Text NumText;

    [SerializeField]
    CanvasGroup textGroup;

    [SerializeField]
    Image FadeBG;

    [SerializeField]
    GameObject SkipImage;

    /// <summary>
    /// 文字の設定
    /// </summary>
    /// <param name="guardianName"></param>
    /// <param name="itemNum"></param>
    public void SetItem(string guardianName, int itemNum)
    {
      // The count label comes from the localized BATTLE_RESULT_F_03 text, with itemNum formatted
      // in as argument {0} by the enum-based CreateText overload.
      this.GetItemText.text = guardianName;
      (this.NumText).text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_F_03, itemNum.ToString());
    }

    /// <summary>
    /// 演出をスキップ
    /// </summary>
    public void Skip()
    {
      // The skip button is hidden before the base skip logic runs.
      SkipImage.SetActive(false);
      base.Skip();
    }

    public IEnumerator StartAction()
    {
      // カラー指定
      Color afterBG = FadeBG.color;
      Color deforutoImage = new Color(1.0f, 1.0f, 1.0f, 0.0f);//　デフォルトカラー
      Color AfterImage = new Color(1.0f, 1.0f, 1.0f, 1.0f);// 指定カラー
      Vector3 AfterScale = new Vector3(1.1f, 1.1f, 1.1f);// 指定スケール

      afterBG.a = 0.5f;

      // The coroutine waits for the sound effect to finish loading, so Play can start it right
      // away and in sync with the background dim.
      yield return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID).StartAsCoroutine();
      SingletonBase<SePlayer>.Instance.Play(SE_ID);

      // 背景暗くする
      TweenValue(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 1.0f);

      yield return StartCoroutine(WaitTimeOrSkip(0.5f));

      //獲得したイメージ GetART-さかなとり_skilltext
      TweenValue(getARewardImage.gameObject, GetARewardColorChange, getARewardImage.color, AfterImage, 0.4f);
      // DelayStart is started but not yielded, so the move and scale begin 0.1s after the fade-in
      // while StartAction goes on at once.
      StartCoroutine(DelayStart(0.1f, () =>
        {
          TweenMoveLocalY(getARewardImage.gameObject, 0.0f, 0.6f).setEase(LeanTweenType.easeInCirc);
          TweenScale(getARewardImage.gameObject, Vector3.one, 0.6f).setEase(LeanTweenType.easeInCirc);
        }));

      // 獲得したイメージ GetART-さかなとり_flash
      TweenValue(getARewardEffectImage.gameObject, GetARewardColorChange, getARewardEffectImage.color, AfterImage, 0.4f);
      StartCoroutine(DelayStart(0.1f, () =>
        {
          TweenMoveLocalY(getARewardEffectImage.gameObject, 0.0f, 0.6f).setEase(LeanTweenType.easeInCirc);
          TweenScale(getARewardEffectImage.gameObject, Vector3.one, 0.6f).setEase(LeanTweenType.easeInCirc);
        }));

      // 0.7s covers the 0.1s delay plus the 0.6s move and scale.
      yield return StartCoroutine(WaitTimeOrSkip(0.7f));

      // GetART-さかなとり_addtext
      getARewardImageAdding.gameObject.SetActive(true);
      TweenScale(getARewardImageAdding.gameObject, AfterScale, 1.0f).setEase(LeanTweenType.easeOutQuint);
      TweenValue(getARewardImageAdding.gameObject, GetARewardAddingColorChange, getARewardImageAdding.color, deforutoImage, 1.5f);

      // アイテム画像
      particleImage.gameObject.SetActive(true);

      //　暫くまつ
      TweenValue(particleImage.gameObject, PalticleColorChange, particleImage.color, AfterImage, 0.1f);
      // The target is the particle's transform.position.y plus 100, applied as a local y over
      // 1.5s.
      TweenMoveLocalY(particleImage.gameObject, particleImage.transform.position.y + 100.0f, 1.5f);
      // The fade-out starts at 1.3s and lasts 0.2s, so it ends at 1.5s, when the rise ends.
      StartCoroutine(DelayStart(1.3f, () =>
        {
          TweenValue(particleImage.gameObject, PalticleColorChange, particleImage.color, deforutoImage, 0.2f);
        }));

      // GetART-さかなとり_flash流す
      StartCoroutine(DelayStart(0.4f, () =>
      {
        // The flash slides to local x 718 from 0.4s to 0.9s, which matches the 0.9s wait below.
        TweenMoveLocalX(getARewardFlashImage.gameObject, 718.0f, 0.5f);
      }));
      yield return StartCoroutine(WaitTimeOrSkip(0.9f));

      //文字表示
      TweenValue(textGroup.gameObject, GetItemTextAlphaChange, textGroup.alpha, 1.0f, 0.3f);
      TweenMoveLocalX(textGroup.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeOutCirc);

      // Holds the text and images on screen for 2s.
      yield return StartCoroutine(WaitTimeOrSkip(2.0f));

      TweenValue(getARewardImage.gameObject, GetARewardColorChange, getARewardImage.color, deforutoImage, 1.0f);
      TweenValue(getARewardEffectImage.gameObject, GetARewardColorChange, getARewardEffectImage.color, deforutoImage, 1.0f);

      //文字フェードアウト
      TweenMoveLocalX(textGroup.gameObject, -150.0f, 0.5f).setEase(LeanTweenType.easeInCirc);
      TweenValue(textGroup.gameObject, GetItemTextAlphaChange, textGroup.alpha, 0.0f, 0.5f);

      // 1.0s lets the 0.5s text fade and the 1.0s image fade both end.
      yield return StartCoroutine(WaitTimeOrSkip(1.0f));

      // afterBG keeps the background's RGB; only its alpha is set to 0 for the final fade.
      afterBG.a = 0.0f;

      //背景元に戻す
      TweenValue(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 0.5f);

      // 0.6s outlasts the 0.5s background fade before the object is destroyed.
      yield return StartCoroutine(WaitTimeOrSkip(0.6f));

      //実行スクリプト削除
      UnityEngine.Object.Destroy(gameObject);
    }

    // 背景を暗くする
    void BGColorChange(Color col)
    {
      FadeBG.color = col;
    }

    // GetARewardの画像色変換
    void GetARewardColorChange(Color col)
    {
      // Both reward images get the same color, so either image's tween drives both.
      getARewardEffectImage.color = col;
      getARewardImage.color = col;
    }

    // GetARewardの画像色変換
    void GetARewardAddingColorChange(Color col)
    {
      getARewardImageAdding.color = col;
    }

    // テキスト透明度変化
    void GetItemTextAlphaChange(float alpha)
    {
      textGroup.alpha = alpha;
    }

    // 画像の色変更
    void PalticleColorChange(Color col)
    {
      particleImage.color = col;
    }
  }
}
