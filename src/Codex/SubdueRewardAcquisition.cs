/*
 * Plays a timed reward-acquisition animation with LeanTween: it dims a background, fades in and
 * moves the reward images, shows a "name×count" label, then fades everything out and destroys its
 * own GameObject. SetGetItem fills the label and is meant to run before StartAction. StartAction
 * nests delayedCall callbacks, so each stage starts at a fixed offset from the one before it. The
 * small *Change methods are setter callbacks for LeanTween.value, which writes each interpolated
 * color or alpha into the matching UI component every frame.
 */
using Codex;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
  public class SubdueRewardAcquisition : MonoBehaviour
  {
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
    CanvasGroup textGroup;

    [SerializeField]
    Image FadeBG;

    /// <summary>
    /// 文字の設定
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="itemNum"></param>
    public void SetGetItem(string itemName, int itemNum)
    {
      // Concatenates the name, a multiplication sign and the count; for example "Potion" and 3
      // give "Potion×3".
      this.GetItemText.text = itemName + "×" + itemNum;
    }

    public void StartAction()
    {
      // カラー指定
      Color afterBG = FadeBG.color;
      Color deforutoImage = new Color(1.0f, 1.0f, 1.0f, 0.0f);//　デフォルトカラー
      Color AfterImage = new Color(1.0f, 1.0f, 1.0f, 1.0f);// 指定カラー
      Vector3 AfterScale = new Vector3(1.1f, 1.1f, 1.1f);// 指定スケール

      // Only the alpha is changed, so the background keeps its own RGB and fades to half opacity.
      afterBG.a = 0.5f;

      // 背景暗くする
      LeanTween.value(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 1.0f);

      // Img表示
      LeanTween.delayedCall(0.5f, () =>
      {
        // 獲得したイメージ
        LeanTween.value(getARewardImage.gameObject, GetARewardColorChange, getARewardImage.color, AfterImage, 1.5f);
        // Moves to local y 40 with easeInCirc over the same 1.5s as the fade-in, so the rise and
        // the fade finish together.
        LeanTween.moveLocalY(getARewardImage.gameObject, 40.0f, 1.5f).setEase(LeanTweenType.easeInCirc);
        LeanTween.scale(getARewardImage.gameObject, Vector3.one, 1.5f).setEase(LeanTweenType.easeInCirc);

        // 獲得したイメージ
        LeanTween.value(getARewardEffectImage.gameObject, GetARewardColorChange, getARewardEffectImage.color, AfterImage, 1.5f);
        LeanTween.moveLocalY(getARewardEffectImage.gameObject, 40.0f, 1.5f).setEase(LeanTweenType.easeInCirc);
        LeanTween.scale(getARewardEffectImage.gameObject, Vector3.one, 1.5f).setEase(LeanTweenType.easeInCirc);

        // Nested inside the 0.5s call, so this stage starts 2.0s after StartAction.
        LeanTween.delayedCall(1.5f, () =>
        {
          getARewardImageAdding.gameObject.SetActive(true);
          LeanTween.scale(getARewardImageAdding.gameObject, AfterScale, 1.0f).setEase(LeanTweenType.easeOutQuint);
          LeanTween.moveLocalY(getARewardImageAdding.gameObject, 50.0f, 1.0f).setEase(LeanTweenType.easeOutQuint);
          // While it grows to 1.1 scale, the added image fades toward fully transparent over 1.5s.
          LeanTween.value(getARewardImageAdding.gameObject, GetARewardAddingColorChange, getARewardImageAdding.color, deforutoImage, 1.5f);

          // Starts 3.0s after StartAction, when the added image's 1.0s scale and move have
          // finished.
          LeanTween.delayedCall(1.0f, () => {
            //文字表示
            LeanTween.value(textGroup.gameObject, GetItemTextAlphaChange, textGroup.alpha, 1.0f, 0.3f);
            LeanTween.moveLocalX(textGroup.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeOutCirc);

            LeanTween.delayedCall(0.4f, () =>
            {
              //　暫くまつ
              LeanTween.value(particleImage.gameObject, PalticleColorChange, particleImage.color, AfterImage, 0.1f);
              LeanTween.moveLocalY(particleImage.gameObject, particleImage.transform.position.y + 134.0f, 2.0f);
              // Fires 3.5s after StartAction; the particle has been fully opaque for 0.1s and now
              // fades out over 0.9s while it keeps rising.
              LeanTween.delayedCall(0.1f, () =>
              {
                LeanTween.value(particleImage.gameObject, PalticleColorChange, particleImage.color, deforutoImage, 0.9f);
              });
              // The flash image slides to local x 718 over 2s.
              LeanTween.moveLocalX(getARewardFlashImage.gameObject, 718.0f, 2.0f);
              // Starts 5.4s after StartAction, when the particle rise and the flash slide have
              // both ended.
              LeanTween.delayedCall(2.0f, () =>
              {
                LeanTween.value(getARewardImage.gameObject, GetARewardColorChange, getARewardImage.color, deforutoImage, 1.0f);
                LeanTween.value(getARewardEffectImage.gameObject, GetARewardColorChange, getARewardEffectImage.color, deforutoImage, 1.0f);

                //文字フェードアウト
                LeanTween.moveLocalX(textGroup.gameObject, -150.0f, 0.5f).setEase(LeanTweenType.easeInCirc);
                LeanTween.value(textGroup.gameObject, GetItemTextAlphaChange, textGroup.alpha, 0.0f, 0.5f);

                LeanTween.delayedCall(1.0f, () =>
                {
                  // afterBG is a local struct captured by these lambdas, so setting its alpha here
                  // reuses the background's RGB for the fade back to transparent.
                  afterBG.a = 0.0f;

                  //背景元に戻す
                  LeanTween.value(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 0.5f);

                  //実行スクリプト削除
                  LeanTween.delayedCall(0.6f, () =>
                  {
                    // Runs 7.0s after StartAction; the 0.6s wait outlasts the 0.5s background
                    // fade, so the fade finishes before the whole object is removed.
                    UnityEngine.Object.Destroy(gameObject);
                  });
                });
              });
            });
          });
        });
      });
    }

    // 背景を暗くする
    void BGColorChange(Color col)
    {
      FadeBG.color = col;
    }

    // GetARewardの画像色変換
    void GetARewardColorChange(Color col)
    {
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
