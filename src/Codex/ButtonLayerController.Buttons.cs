using System.Collections;
using System.Linq;
using Datapool.Staticdata;
using jalraren.battle.v20150427;
using Unity.Linq;
using UnityEngine;

namespace Codex
{
    /// <summary>ButtonLayerController's building of the command buttons for one guardian's turn.</summary>
    public partial class ButtonLayerController
    {
        /// <summary>
        /// One button per ability, top to bottom in the order given: a sealed ability gets the
        /// disabled button (with its seal mark), the special the special button, an awakened
        /// ability the awakened button, any other the normal one. The buttons are direct children
        /// of the layer, numbered by position; one is built per frame. The last turn's buttons go first.
        /// </summary>
        IEnumerator MakeActionButtons(abilityAwake[] abilityAwake)
        {
            skillButtons.Select(s => s.gameObject).Destroy();
            skillButtons.Clear();
            if (abilityAwake == null || guardian == null)
                yield break;

            for (int i = 0; i < abilityAwake.Length; i++)
            {
                var awake = abilityAwake[i];
                var ability = awake.CurrentAbility();
                var res = ButtonRes(awake, ability);
                if (res == null)
                    continue;

                var go = gameObject.Add(res, TransformCloneType.KeepOriginal);
                go.name = "SkillButton" + i;
                go.SetActive(true);
                var button = go.GetComponent<SkillButtonController>();

                // A skill that needs more sp than the guardian holds can only be read, not used.
                bool spShort = awake.sp > 0 && guardian.sp < awake.sp;
                button.SetParameter(awake, mpEnergyController, guardian.mp, skillButtons.Count, guardian.IsMineTurn, spShort);

                var rect = go.GetComponent<RectTransform>();
                var pos = rect.anchoredPosition;
                pos.y -= skillButtons.Count * rect.sizeDelta.y;
                rect.anchoredPosition = pos;

                skillButtons.Add(button);
                yield return null;
            }
        }

        GameObject ButtonRes(abilityAwake awake, Ability ability)
        {
            if (awake.is_sealed && disableSkillButtonRes != null)
                return disableSkillButtonRes;
            if (ability != null && ability.IsSpecial() && spSkillButtonRes != null)
                return spSkillButtonRes;
            if (awake.is_awaked && awakedSkillButtonRes != null)
                return awakedSkillButtonRes;
            return skillButtonRes;
        }
    }
}
