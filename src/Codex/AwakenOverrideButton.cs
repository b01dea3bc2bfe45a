/*
 * Fills a command button with an awaken ability. The ability name goes to both the name text and
 * its shadow. One child marker under UseMp is shown for each MP point the ability consumes. After
 * 1.3 seconds a light flash plays, and when its fade-out completes the button background is
 * swapped to another sprite.
 */
using UnityEngine;
using UnityEngine.UI;

using Datapool.Staticdata;
using TMPro;
using System.Linq;
using Unity.Linq;

namespace Codex
{
    public class AwakenOverrideButton : MonoBehaviour
    {
        [SerializeField]
        private Image bg;

        [SerializeField]
        private Image Light;

        public void SetAwakenAbility(Ability awakenAbility){
            var skillName = this.gameObject.Child ("SkillName").GetComponent<TextMeshProUGUI>();
            var skillNameShadow = this.gameObject.Child ("NameShadow").GetComponent<TextMeshProUGUI>();
            skillName.text = awakenAbility.name;
            skillNameShadow.text = awakenAbility.name;

            var cnt_gob = this.gameObject.Child ("UseMp");
            // Take and Skip split the UseMp children at consume_mp. With consume_mp 3 and five
            // children, the first three are shown and the last two are hidden. A value above the
            // child count shows them all.
            foreach (var g in cnt_gob.Children().Take(awakenAbility.consume_mp)) {
                g.SetActive (true);
            }
            foreach (var g in cnt_gob.Children().Skip(awakenAbility.consume_mp)) {
                g.SetActive (false);
            }

            LeanTween.delayedCall (1.3f, _ => 
            {
                LeanTween.alpha (Light.rectTransform, 255, 0.08f).setFrom (0).setEase(LeanTweenType.easeOutExpo);
                // The fade-in and fade-out tweens both start at once on the same rect; the
                // background sprite changes only when the fade-out tween completes.
                LeanTween.alpha (Light.rectTransform, 0, 0.1f).setFrom (255).setEase(LeanTweenType.easeOutExpo).setOnComplete(end =>
                {
                    bg.sprite = SpriteLoader.loadSprite("battle_command6");
                });
                
            });

        }
    }
}
