/*
 * Plays a one-shot banner animation once its sound effect has loaded, then removes itself.
 * PlayProduction chains LeanTween calls timed from the end of the load. A top line scales in, and
 * at 0.6 s the two lines split apart. At 0.85 s a white band fades in, and at 1.1 s the lines are
 * swapped for the band object while the white band stretches and fades. At 3.1 s the whole canvas
 * fades out, and at 4.0 s screen touch is disabled and the object is destroyed.
 */
using UnityEngine.UI;
using UnityEngine;
using UniRx;

namespace Codex
{
    public class DiscoveryBand : MonoBehaviour
    {
        private const float BANDOBJECT_SIZE = 90f;
        private const float BANDLINE_SIZE = 12f;

        private const int SE_ID = 201;

        /// <summary>
        /// Delay after the sound load before destruction; it must stay above the end of the nested
        /// chain (0.6 + 0.5 + 2.0 + 0.5 = 3.6 s) or the canvas fade would be cut short.
        /// </summary>
        public static readonly float MAX_ACTION_TIME = 4.0f;

        public Image fadeBG;
        public Image bandLineUp;
        public Image bandLineDown;
        public Image bandObject;
        public Image bandWhite;
        public CanvasGroup thisObjectCanvas;

        public Text nextStageName;

        public void SetFont(string message)
        {
            nextStageName.text = message;
        }

        public void PlayProduction()
        {
            //start sound loading
            SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID).Subscribe(_ =>
            {
                // Runs only after the sound load emits, and the subscription is tied to this
                // object, so destroying it first cancels the whole sequence.
                const float FADE_TIME = 0.5f;
                Color col = new Color(1f, 1f, 1f, 1f);
                Color bandColor = bandObject.color;
                bandColor.a = 1f;
                Color whiteCol = bandWhite.color;
                Color lineUpColor = bandLineUp.color;
                lineUpColor.a = 0f;
                // whiteCol is captured by the closures below, so the change to alpha 0 at the 1.1
                // s step also turns it into the later fade-out target.
                whiteCol.a = 1f;

                LeanTween.scaleX(bandLineUp.gameObject, 1f, FADE_TIME);

                SingletonBase<SePlayer>.Instance.Play(SE_ID);

                LeanTween.delayedCall(0.6f, () =>
                {
                    bandLineDown.gameObject.SetActive(true);
                    // Moves the lines apart by 39 units each, 78 in total, over 0.3 s.
                    LeanTween.moveLocalY(bandLineDown.gameObject, bandLineDown.transform.localPosition.y - 39f, 0.3f).setEase(LeanTweenType.easeInCirc);
                    LeanTween.moveLocalY(bandLineUp.gameObject, bandLineUp.transform.localPosition.y + 39f, 0.3f).setEase(LeanTweenType.easeInCirc);

                    LeanTween.delayedCall(0.25f, () =>
                    {
                        // The start colour is read when this call runs at 0.85 s, not when the
                        // sequence begins.
                        LeanTween.value(bandWhite.gameObject, BandWhiteColor, bandWhite.color, whiteCol, 0.2f).setEase(LeanTweenType.easeInCirc);
                    });

                    LeanTween.delayedCall(0.5f, () =>
                    {
                        bandLineDown.gameObject.SetActive(false);
                        bandLineUp.gameObject.SetActive(false);
                        bandObject.gameObject.SetActive(true);
                        // Reuses the captured colour as the target for the fade-out, so the band
                        // goes from its current alpha to 0 over 1.5 s.
                        whiteCol.a = 0f;
                        LeanTween.scaleY(bandWhite.gameObject, 1.5f, 2.0f);
                        LeanTween.value(bandWhite.gameObject, BandWhiteColor, bandWhite.color, whiteCol, 1.5f);
                        LeanTween.delayedCall(2.0f, () =>
                        {
                            // DestroyAction only sets canvas alpha; the object itself is removed
                            // by the MAX_ACTION_TIME call.
                            LeanTween.value(this.gameObject, DestroyAction, thisObjectCanvas.alpha, 0f, 0.5f);
                        });
                    });
                });

                LeanTween.delayedCall(MAX_ACTION_TIME, () =>
                {
                    // Disables screen touch before destroying the object, 4.0 s after the sound
                    // load.
                    SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(false);
                    Destroy(this.gameObject);
                });
            }).AddTo(gameObject);
        }

        void TextColor(Color col)
        {
            bandObject.color = col;
        }

        void BandWhiteColor(Color col)
        {
            bandWhite.color = col;
        }

        void BandObjectColor(Color col)
        {
            bandObject.color = col;
        }

        /// <summary>
        /// Tween callback that sets the group alpha, fading every child at once.
        /// </summary>
        void DestroyAction(float alpha)
        {
            thisObjectCanvas.alpha = alpha;
        }
    }
}
