/*
 * Plays a tap ripple with two images that use their own Custom/TapEffect materials, which share
 * the main and mask textures and a half-alpha tint. Each image runs a DOTween sequence: it turns
 * opaque at once, then over 1s fades out while the mask offset moves from END_OFFSET to zero and
 * _Scale shrinks from 3 to 1. The second sequence starts 0.2s later, ends last at 1.2s, and
 * destroys the GameObject when it completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TapEffect : MonoBehaviour {
  private const float DURATION = 1.0f; //エフェクトの長さ
  private const float DELAY_TIME = 0.2f; //2枚目のエフェクトの再生タイミング
  [SerializeField]
  private Image Effect1;
  [SerializeField]
  private Image Effect2;
  [SerializeField]
  private Texture MainTex;
  [SerializeField]
  private Texture MaskTex;
  private Vector2 END_OFFSET = new Vector2(-0.32f, -0.32f);
  /// <summary>
  /// An alpha of 128 out of 255 gives a tint of about half opacity.
  /// </summary>
  private Color col = new Color32(255, 255, 255, 128);


  void Start()
  {
    // ロード時に作成でもいいので、あえての処理
    Effect1.material = new Material(Shader.Find("Custom/TapEffect"));
    Effect2.material = new Material(Shader.Find("Custom/TapEffect"));

    Material mat1 = Effect1.material;
    Material mat2 = Effect2.material;
    mat1.SetTexture("_MainTex", MainTex);
    mat1.SetTexture("_MaskTex", MaskTex);
    mat2.SetTexture("_MainTex", MainTex);
    mat2.SetTexture("_MaskTex", MaskTex);

    mat1.SetColor("_TintColor", col);
    mat2.SetColor("_TintColor", col);

    //### 1段目演出 ###
    DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

    // A zero-length fade sets the alpha to 1 at once.
    seq.Append(Effect1.DOFade(1.0f, 0.0f).ChangeStartValue(0.0f)); //透明から戻す

    seq.Append(Effect1.DOFade(0.0f, 1.0f).ChangeStartValue(1.0f)); //透明に戻す

    //マスク画像の移動（転写される模様を移動させるイメージ）
    seq.Join(mat1.DOOffset(Vector2.zero, "_MaskTex", 1.0f).ChangeStartValue(END_OFFSET));

    //画像のサイズを小さくする（座標で指定した方が適しているネ……
    seq.Join(
        mat1.DOFloat(1.0f, "_Scale", 1.0f).ChangeStartValue(3.0f).SetEase(Ease.OutCirc)
    );

    //### 2段目演出 ###
    DG.Tweening.Sequence seq2 = DG.Tweening.DOTween.Sequence();

    // SetDelay on the first tween holds the whole second sequence back by DELAY_TIME.
    seq2.Append(
        Effect2.DOFade(1.0f, 0.0f).ChangeStartValue(0.0f).SetDelay(DELAY_TIME) //透明から戻す
    );

    seq2.Append(Effect2.DOFade(0.0f, 1.0f).ChangeStartValue(1.0f)); //透明に戻す

    //マスク画像の移動（転写される模様を移動させるイメージ）
    seq2.Join(
        mat2.DOOffset(Vector2.zero, "_MaskTex", 1.0f).ChangeStartValue(END_OFFSET)
    );

    //画像のサイズを小さくする（座標で指定した方が適しているネ……
    seq2.Join(
        mat2.DOFloat(1.0f, "_Scale", 1.0f).ChangeStartValue(3.0f).SetEase(Ease.OutCirc)
    );

    // This sequence ends after the first one, so destroying the object here lets both finish.
    seq2.OnComplete(() => {
      Destroy(this.gameObject);
    });
  }
}
