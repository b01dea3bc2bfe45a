/*
 * Plays the game-over screen. Awake looks up the children by name, and Start hides them and runs
 * one 4-second tween sequence. The Black overlay's fade-in is the step that reports completion and
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using Codex;
using AbodeUtil;

namespace Codex
{
    public class GameOverEffectController : TweenEffectBase
    {
        [SerializeField]
        RectTransform _myRect;
        [SerializeField]
        RectTransform _Gameover;
        [SerializeField]
        RectTransform _Black;

        void Awake()
        {
            // Overwrites whatever was assigned in the inspector with lookups of the children named
            // GameOver and Black.
            _myRect = GetComponent<RectTransform>();
            _Gameover = gameObject.Child("GameOver").GetComponent<RectTransform>();
            _Black = gameObject.Child("Black").GetComponent<RectTransform>();
        }

        void Start()
        {
            //初期化
            _myRect.GetComponent<Image>().SetAlpha(0.5f);
            _Gameover.GetComponent<Image>().SetAlpha(0);
            _Black.GetComponent<Image>().SetAlpha(0);
            // The text starts at 0.7 scale and grows to 1 over 4 s with easeInQuart, so most of
            // the growth happens near the end.
            _Gameover.SetScale(new Vector3(0.7f, 0.7f, 0));

            float time = 1f;

            LeanTween.scale(_Gameover, new Vector3(1, 1, 1), time * 4).setEase(LeanTweenType.easeInQuart);
            LeanTween.alpha(_Gameover, 1, 0.1f).setEase(LeanTweenType.easeInQuart);
            // The root dims from 0.5 to opaque during 0.5 to 4.5 s.
            LeanTween.alpha(_myRect, 1, time * 4).setDelay(time / 2).setEase(LeanTweenType.easeInQuart);
            // The overlay fades in during 1 to 4 s, and its completion ends the effect, even
            // though the root's fade is still running.
            LeanTween.alpha(_Black, 1, time * 3).setDelay(time).setEase(LeanTweenType.easeInQuart).setOnComplete(() =>
            {
                OnCompleteEffect();
                this.gameObject.Destroy();
            });
        }
    }
}
