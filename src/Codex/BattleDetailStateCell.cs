/*
 * Shows one active state effect of a battle guardian as an icon, a passive description and a turn
 * label. The detail dialog creates one cell per buff and fills it with a single SetStateAbility
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    [System.Serializable]
    public class StateAbility
    {
        public Datapool.Staticdata.Ability ability;

        public int turn;
    }

    public class BattleDetailStateCell : Object2D
    {

        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text turnText;

        [SerializeField, ReadOnly]
        private StateAbility state;

        public void SetStateAbility(StateAbility abiltiy)
        {

            state = abiltiy;

            iconImage.sprite = StaticDataExt.BuffIconSprite(state.ability);
            nameText.text = StaticDataExt.PassiveDescription(state.ability);
            // A turn count of 99 or more shows the GUARDIAN_STATUS_D_06 text with no number.
            // Anything lower, for example 3, is formatted into GUARDIAN_STATUS_D_07.
            turnText.text = state.turn >= 99 ? TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_STATUS_D_06) : TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_STATUS_D_07, state.turn);
        }

    }
}
