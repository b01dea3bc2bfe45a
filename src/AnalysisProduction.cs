/*
 * Plays a one-shot band animation as soon as the object starts, then destroys its own GameObject.
 * The background grows to full scale. After 0.4s the band and the adding image fade to opaque
 * white, and the adding image stretches horizontally. The adding image then fades to a transparent
 * background tint, and the whole canvas group fades out. The two AreaOpenBandColor overloads are
 * chosen by LeanTween.value from the type of its start and end values.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalysisProduction : MonoBehaviour 
{
    private const float BANDOBJECT_SIZE = 90f;
    private const float BANDLINE_SIZE = 12f;

    public CanvasGroup AreaOpenBandCanvas;
    public Image AreaOpenBandBG;
    public Image AreaOpenBand;
    public Image AreaOpenBandAdding;

    /// <summary>
    /// Lifetime in seconds before self-destruction; it must outlast the last tween, which ends at
    /// 0.4 + 0.5 + 0.8 = 1.7s.
    /// </summary>
    public static readonly float MAX_ACTION_TIME = 2.4f; 

	private void Start () 
    {
        PlayProduction();
    }

    void PlayProduction()
    {
        Color afterColor = new Color(1f, 1f, 1f, 1f);
        Color BGAfterColor = AreaOpenBandBG.color;
        // Keeps the background's RGB with alpha 0, so the adding image fades out in the
        // background's tint rather than to black.
        BGAfterColor.a = 0;

        LeanTween.scale(AreaOpenBandBG.gameObject, Vector3.one, 0.2f);
        LeanTween.delayedCall(0.4f, () =>
            {
                LeanTween.value(AreaOpenBand.gameObject, AreaOpenBandColor, AreaOpenBand.color, afterColor, 0.1f);
                LeanTween.value(AreaOpenBandAdding.gameObject, AreaOpenBandAddingColor, AreaOpenBand.color, afterColor, 0.1f);
                LeanTween.scaleX(AreaOpenBandAdding.gameObject, 1.2f, 0.3f).setEase(LeanTweenType.easeOutCirc);
                LeanTween.delayedCall(0.1f, () =>
                {
                    LeanTween.value(AreaOpenBandAdding.gameObject, AreaOpenBandAddingColor, AreaOpenBand.color, BGAfterColor, 0.3f).setEase(LeanTweenType.easeOutCirc);
                });
                LeanTween.delayedCall(0.5f, () =>
                {
                    // Float endpoints select the float overload, which drives CanvasGroup.alpha
                    // and fades every child of the band at once.
                    LeanTween.value(AreaOpenBandCanvas.gameObject, AreaOpenBandColor, 1f, 0f, 0.8f);
                });
            }
        );

        LeanTween.delayedCall(MAX_ACTION_TIME,
            () =>
            {
                Destroy(this.gameObject);
            }
        );
    }

    void AreaOpenBandColor(Color col)
    {
        AreaOpenBand.color = col;
    }

    /// <summary>
    /// Shares its name with the Color overload; LeanTween.value binds to this one only when given
    /// float start and end values.
    /// </summary>
    void AreaOpenBandColor(float alpha)
    {
        AreaOpenBandCanvas.alpha = alpha;
    }

    void AreaOpenBandAddingColor(Color col)
    {
        AreaOpenBandAdding.color = col;
    }
}
