/*
 * Skill button whose SetAbility fills the name, shadow, icon and flavor text from one Ability and
 * stores it as the current ability; pointer enter and exit defer to the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Codex;
using Datapool.Staticdata;

namespace Codex
{
    public class SPSkillButtonController : SkillButtonController
    {
        public void SetAbility(Ability spAbility)
        {
            skillNameText.text = spAbility.name;
            skillNameShadow.text = spAbility.name;
            elementIcon.sprite = spAbility.ActionSprite();
            flavorText.text = spAbility.description;
            currentAbility = spAbility;
        }

        void EffectCancel()
        {

        }

        public override void PointerExit()
        {
            base.PointerExit();
        }

        public override void PointerEnter(bool force)
        {
            base.PointerEnter(force);
        }
    }
}
