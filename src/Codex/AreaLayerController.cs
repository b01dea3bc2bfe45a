using System.Collections;
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// The wave counter of a stage's normal part: the current and last wave numbers and one icon
    /// per wave, lit up to the wave being fought, with a mark on bonus waves. It slides in with
    /// the first wave and is removed when the boss appears.
    /// </summary>
    public class AreaLayerController : MonoBehaviour
    {
        const float SlideDistance = 200f;
        const float SlideTime = 0.4f;
        const float FadeTime = 0.3f;

        static readonly Color LitColor = Color.white;
        static readonly Color UnlitColor = new Color(0.4f, 0.4f, 0.4f, 1f);

        [SerializeField]
        private Text waveText;

        [SerializeField]
        private Text maxWaveText;

        [SerializeField]
        private GameObject waveIconParent;

        /// <summary>Template of one wave icon (an Image).</summary>
        [SerializeField]
        private Image waveIconRes;

        [SerializeField]
        private GameObject bonusMark;

        private readonly List<Image> waveIcons = new List<Image>();
        private float shownY;

        void Awake()
        {
            shownY = transform.localPosition.y;
            if (waveIconRes != null && waveIconRes.transform.parent == transform)
                waveIconRes.gameObject.SetActive(false);
            if (bonusMark != null)
                bonusMark.SetActive(false);
        }

        /// <summary>Sets the number of waves and builds their icons, all unlit.</summary>
        public IEnumerator SetMaxWaveCount(int max)
        {
            if (maxWaveText != null)
                maxWaveText.text = max.ToString();

            foreach (var icon in waveIcons)
                if (icon != null) icon.gameObject.Destroy();
            waveIcons.Clear();

            if (waveIconRes != null)
            {
                var parent = waveIconParent != null ? waveIconParent : gameObject;
                for (int i = 0; i < max; i++)
                {
                    var go = parent.Add(waveIconRes.gameObject, TransformCloneType.KeepOriginal);
                    go.name = "WaveIcon" + i;
                    go.SetActive(true);
                    var icon = go.GetComponent<Image>();
                    icon.color = UnlitColor;
                    waveIcons.Add(icon);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Shows wave number wave (as counted for the player) and lights the icons of the first
        /// areaWave waves (as counted by the stage, bonus waves included).
        /// </summary>
        public void SetWaveNumber(int areaWave, int wave)
        {
            ShowWave(areaWave, wave, false);
        }

        /// <summary>The same for a bonus wave, which also shows the bonus mark.</summary>
        public void SetWaveNumberWithBonus(int areaWave, int wave)
        {
            ShowWave(areaWave, wave, true);
        }

        void ShowWave(int areaWave, int wave, bool bonus)
        {
            if (waveText != null)
                waveText.text = wave.ToString();
            for (int i = 0; i < waveIcons.Count; i++)
                waveIcons[i].color = i < areaWave ? LitColor : UnlitColor;
            if (bonusMark != null)
                bonusMark.SetActive(bonus);
        }

        /// <summary>Slides the counter down into place from above the screen.</summary>
        public void ScreenInAnimation()
        {
            gameObject.SetActive(true);
            LeanTween.cancel(gameObject);
            var pos = transform.localPosition;
            pos.y = shownY + SlideDistance;
            transform.localPosition = pos;
            LeanTween.moveLocalY(gameObject, shownY, SlideTime).setEase(LeanTweenType.easeOutCubic);
        }

        /// <summary>Shows the resumed battle's wave; during the boss part the counter stays hidden.</summary>
        public void Resume(BattleData battleData)
        {
            LeanTween.cancel(gameObject);
            var pos = transform.localPosition;
            pos.y = shownY;
            transform.localPosition = pos;

            if (battleData.IsBossWave)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            ShowWave(battleData.CurrentWaveForArea, battleData.CurrentWave, battleData.IsBonus);
        }

        /// <summary>Fades the counter out and removes it.</summary>
        public void Destroy()
        {
            LeanTween.cancel(gameObject);
            var group = gameObject.GetComponent<CanvasGroup>();
            if (group == null)
                group = gameObject.AddComponent<CanvasGroup>();
            LeanTween.value(gameObject, 1f, 0f, FadeTime)
                .setOnUpdate((float a) => group.alpha = a)
                .setOnComplete(() => gameObject.Destroy());
        }
    }
}
