/*
 * Fills one guardian's status panel from a MatchingRoomInfoGuardian: name, element sprite, type,
 * level, rebirth count and a boost gauge. Static data from guardian.sdata supplies the level cap
 * and the gauge maximums. The guardian's PInfo reactive values supply the rebirth count and the
 * added stats.
 */
using UnityEngine.UI;
using Codex.Util;
using Datapool.Staticdata;
using UniRx;

namespace Codex.Matching
{
    public class MatchingPartyGuardianStatus : Object2D
    {
        [UnityEngine.SerializeField]
        private Text guardianNameText = null;
        [UnityEngine.SerializeField]
        private Text guardianLevelText = null;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image guardianElementImage = null;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text guardianTypeText = null;
        [UnityEngine.SerializeField]
        private Text guardianRebirthNum = null;
        [UnityEngine.SerializeField]
        private Image boostGaugeMax;
        [UnityEngine.SerializeField]
        private Image boostGaugeCurrent;

        public void SetGuardianStatus(MatchingRoomInfoGuardian guardian)
        {
            Datapool.Staticdata.Player_guardian guardianData = guardian.sdata;

            guardianNameText.text = guardian.Name;
            guardianElementImage.sprite = guardianData.elementSprite();

            guardianTypeText.text = guardian.TypeName;

            guardianLevelText.supportRichText = true;
            // Only a guardian exactly at its level cap gets the rich-text colored number;
            // otherwise the guardian's own level string is shown.
            if (guardian.Level == guardianData.levelcap)
            {
                guardianLevelText.text = string.Format("<color=#6DEF82FF>{0}</color>", guardian.Level);
            }
            else
            {
                guardianLevelText.text = guardian.LevelStr;
            }

            guardianRebirthNum.text = guardian.PInfo.RebornCountRP.Value.ToString();

            // Both gauge images are hidden first, so at most one is shown and nothing from an
            // earlier call stays visible. If the maximum sum is zero, both stay hidden.
            boostGaugeMax.gameObject.SetActive(false);
            boostGaugeCurrent.gameObject.SetActive(false);
            //アタックブーストゲージ
            int upTotalParam = guardian.PInfo.AddHpRP.Value + guardian.PInfo.AddAtkRP.Value + guardian.PInfo.AddDefRP.Value +
                               guardian.PInfo.AddMagAtkRP.Value + guardian.PInfo.AddMagDefRP.Value;
            int maxParamMgs = guardianData.maxhp_mgs + guardianData.maxatk_mgs + guardianData.maxdef_mgs + guardianData.maxmagatk_mgs + guardianData.maxmagdef_mgs;

            if (0 < maxParamMgs)
            {
                // The float cast avoids integer division. For example, 30 added points over a
                // maximum of 120 give 0.25, shown as a quarter-filled gauge; 120 or more shows the
                // full-gauge image instead.
                var paramated = upTotalParam / (float)maxParamMgs;
                if (1 <= paramated)
                {
                    boostGaugeMax.gameObject.SetActive(true);
                }
                else
                {
                    boostGaugeCurrent.gameObject.SetActive(true);
                    boostGaugeCurrent.fillAmount = paramated;
                }
            }
        }

    }
}
