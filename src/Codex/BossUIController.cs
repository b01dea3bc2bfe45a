using Unity.Linq;
using UnityEngine;
using TMPro;

namespace Codex
{
    /// <summary>
    /// The boss's status bar at the top of the battle screen: its name, portrait and large hp
    /// gauge. Unlike a normal enemy's display it is not tied to the model's screen position and
    /// it keeps its name shown. A boss with several parts refills the gauge for each part.
    /// </summary>
    public class BossUIController : EnemyBaseUIController
    {
        const float FadeInTime = 0.5f;

        [SerializeField]
        private HPGaugeController hpGauge;

        [SerializeField]
        private TextMeshProUGUI nameText;

        /// <summary>Where the boss portrait is placed.</summary>
        [SerializeField]
        private GameObject imageParent;

        private int currentPart = 1;

        protected override void SetGuardian(EnemyGuardian_Net guardian)
        {
            hpGauge.IsBoss = true;
            hpGauge.Initialize(maxhp: guardian.maxhp, currentHp: guardian.hp);
            if (nameText != null)
                nameText.text = guardian.name;
        }

        /// <summary>The boss arrives: the portrait is placed and the bar fades in. Returns the portrait.</summary>
        public GameObject Spawn(GameObject image)
        {
            var portrait = PlacePortrait(image);
            var group = canvasGroup;
            group.alpha = 0f;
            LeanTween.value(gameObject, 0f, 1f, FadeInTime).setOnUpdate((float a) => group.alpha = a);
            return portrait;
        }

        /// <summary>A resumed battle: the portrait is placed and the bar shown at once. Returns the portrait.</summary>
        public GameObject Resume(GameObject image)
        {
            var portrait = PlacePortrait(image);
            canvasGroup.alpha = 1f;
            return portrait;
        }

        GameObject PlacePortrait(GameObject image)
        {
            gameObject.SetActive(true);
            if (image == null)
                return null;
            if (imageParent == null)
                return gameObject.Add(image, TransformCloneType.KeepOriginal);
            foreach (var old in imageParent.Children())
                old.Destroy();
            return imageParent.Add(image, TransformCloneType.KeepOriginal);
        }

        public override void HpUp(int before, int after)
        {
            hpGauge.SetHpUp(before, after);
        }

        public override void HpDown(int before, int after, int damage)
        {
            hpGauge.SetHpDown(before, after);
        }

        /// <summary>Sets the hp of the given part; a new part starts a full gauge of its own.</summary>
        public override void SetHp(int after, int part)
        {
            if (part != currentPart)
            {
                currentPart = part;
                hpGauge.Initialize(GuardianInfo.maxhp, after);
                return;
            }
            hpGauge.SetAfterHp(after);
        }

        public override void CreateEnemyName()
        {
            ShowEnemyName();
        }

        public override void ShowEnemyName()
        {
            if (nameText != null)
                nameText.gameObject.SetActive(true);
        }

        public override void HideEnemyName()
        {
        }
    }
}
