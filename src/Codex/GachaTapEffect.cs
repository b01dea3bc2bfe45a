/*
 * Plays a one-shot tap flash. The Effect image jumps to full alpha and fades out while the shared
 * material's mask offset and scale ease back, and a sound effect starts on the same call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class GachaTapEffect : MonoBehaviour
    {
        [SerializeField] private Image Effect;
        [SerializeField] private Material mat;
        [SerializeField] private float DURATION = 0.6f;
        [SerializeField] private float DELAY_TIME = 0.8f;
        [SerializeField] private Vector2 END_OFFSET = new Vector2(-0.32f, -0.32f);
        private const int SE_ID = 206;

        public void OnPlayEffect()
        {
            // Each Join runs alongside the fade appended just before it. With the defaults, the
            // mask offset moves from (-0.32,-0.32) to zero and _Scale drops from 3 to 1, both over
            // the same 0.6 seconds.
            Sequence seq = DOTween.Sequence();
            seq.Append(Effect.DOFade(1, 0).ChangeStartValue(0f));
            seq.Append(Effect.DOFade(0, DURATION).ChangeStartValue(1f));
            seq.Join(mat.DOOffset(Vector2.zero, "_MaskTex", DURATION).ChangeStartValue(END_OFFSET));
            seq.Join(mat.DOFloat(1, "_Scale", DURATION).ChangeStartValue(3f).SetEase(Ease.OutCirc));

            SingletonBase<SePlayer>.Instance.Play(SE_ID);
        }
    }
}
