/*
 * Plays a one-shot area-opening effect as soon as the object starts, then destroys itself. Start
 * calls PlayProduction, which chains LeanTween value tweens and delayed calls. Each tween drives
 * one of the small setter methods below, which write a colour, a canvas alpha or a material float
 * onto the serialized UI references. The timeline is fixed: the background dims and clears during
 * the first 0.6 s. The area hole opens from 0.9 s to 2.9 s, and the object is destroyed at 3.9 s.
 */
using UnityEngine;
using UnityEngine.UI;
using Codex;

public class BandProduction : MonoBehaviour
{

    /// <summary>
    /// Seconds between the start of the hole-opening tween and the object's destruction; it is
    /// counted from the 0.9 s callback, not from Start.
    /// </summary>
    public static readonly float MAX_ACTION_TIME = 3.0f;

    private const float BANDOBJECT_SIZE = 90.0f;

    private const float BANDLINE_SIZE = 12.0f;

    public Image AreaImage;

    public Image fadeWhiteBG;

	public CanvasGroup AreaOpenBandCanvas;

	public Image AreaOpenBandBG;

	public Image AreaOpenBand;

	public Image AreaOpenBandAdding;

    public Image fadeBG;

    public Image bandLineUp;

    public Image bandLineDown;

    public Image bandObject;

    public Image bandWhite;

    public CanvasGroup thisObjectCanvas;

    public Text nextStageName;

    // Use this for initialization
    void Start()
    {

        PlayProduction ();
    }

    public void SetFont( string message ){
        nextStageName.text = message;
    }

    private void PlayProduction()
	{

		Color col    = new Color (1.0f,1.0f,1.0f,1.0f);

		AreaImage.gameObject.SetActive(true);

		// The hole starts fully closed, so nothing shows through until the tween at 0.9 s sets it
		// to 0.01.
		AreaImage.material.SetFloat("_HoleSize", 0.0f);

        Color BGAfterColor = fadeBG.color;
        BGAfterColor.a = 0.5f;
        // BGAfterColor is captured by the lambda below, so the alpha change inside it affects the
        // colour the second tween fades to.
        LeanTween.value(fadeBG.gameObject, BGColor, fadeBG.color, BGAfterColor, 0.3f);
        LeanTween.delayedCall(0.3f, () => {
            BGAfterColor.a = 0.0f;
            // By 0.3 s the first tween has brought fadeBG to half alpha, and this second tween
            // takes it from there to fully clear.
            LeanTween.value(fadeBG.gameObject, BGColor, fadeBG.color, BGAfterColor, 0.3f);
        });

        // エフェクト
        LeanTween.delayedCall(0.9f, () => {//エリアサイズを変更

            // Drives _HoleSize from 0.01 to 0.3 over 2 s through AreaSizeChange, ending at 2.9 s
            // after start.
            LeanTween.value (AreaImage.gameObject, AreaSizeChange, 0.01f, 0.3f, 2.0f);

            LeanTween.delayedCall(MAX_ACTION_TIME, () => {
                Destroy (gameObject);
            });
        });
    }


	private void BGColor(Color col)
    {
        fadeBG.color = col;
    }

	private void AreaOpenBandColor(Color col)
	{
		AreaOpenBand.color = col;
	}

	private void AreaOpenBandColor(float alpha)
	{
		AreaOpenBandCanvas.alpha = alpha;
	}

	private void AreaOpenBandAddingColor(Color col)
	{
		AreaOpenBandAdding.color = col;
	}

    private void TextColor(Color col)
    {
        // Writes the same image as BandObjectColor; either can serve as a tween callback for
        // bandObject.
        bandObject.color = col;
    }

    private void AreaSizeChange(float size)
    {
        // Needs the same _HoleSize property that PlayProduction resets to 0.
        AreaImage.material.SetFloat("_HoleSize", size);
    }

    private void BandWhiteColor(Color col)
    {
        bandWhite.color = col;
    }

    private void BandObjectColor(Color col)
    {
        bandObject.color = col;
    }

    private void DestroyAction(float alpha)
    {
        thisObjectCanvas.alpha = alpha;
    }
}
