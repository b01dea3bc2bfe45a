using Datapool.Staticdata;
using jalraren.battle.v20150427;
using TMPro;
using UnityEngine;
using Unity.Linq;

namespace Codex
{
    /// <summary>
    /// A floating damage number for one hit: it shows the damage (or "MISS" for a dodge, larger
    /// for a critical), rises, fades and removes itself. Over an enemy it is placed at the
    /// enemy's head; over a party member it stays where its panel put it.
    /// </summary>
    public class DamageTextController : Object2D
    {
        const float CriticalScale = 1.5f;
        const float RiseDistance = 80f;
        const float Delay = 0.5f;
        const float Duration = 1f;

        [SerializeField]
        private TextMeshProUGUI damageText;

        public void CreateDamageText(JALRARENTimeLine t, EnemyGuardian_Net guardian)
        {
            var pos = Battle2DController.GetScreenPosition(t.who, NullPartsType.Head);
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.anchoredPosition = pos;
            Show(t);
        }

        public void CreateDamageText(JALRARENTimeLine t, PlayerGuardian_Net guardian)
        {
            Show(t);
        }

        void Show(JALRARENTimeLine t)
        {
            var text = damageText != null ? damageText : GetComponentInChildren<TextMeshProUGUI>();
            if (text != null)
            {
                if (JALRARENTimelineUtil.IsAvoid(t))
                {
                    text.text = "MISS";
                }
                else
                {
                    var damage = JALRARENTimelineUtil.Damage(t);
                    text.text = (damage >= 0 ? damage : t.what).ToString();
                }
            }
            if (JALRARENTimelineUtil.IsCritical(t))
                transform.localScale = Vector3.one * CriticalScale;

            var group = canvasGroup;
            var fromY = transform.localPosition.y;
            LeanTween.value(gameObject, 0f, 1f, Duration)
                .setDelay(Delay)
                .setOnUpdate((float v) =>
                {
                    var p = transform.localPosition;
                    p.y = fromY + RiseDistance * v;
                    transform.localPosition = p;
                    group.alpha = 1f - v;
                })
                .setOnComplete(() => gameObject.Destroy());
        }
    }
}
