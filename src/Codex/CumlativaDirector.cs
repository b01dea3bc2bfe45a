/*
 * Fills one login-bonus reward panel with the reward's sprite, material, localized name-and-count
 * text and day text, and plays its get animation. CumulativeLogin drives two of these panels, one
 * for the current reward and one for the next.
 */
namespace Codex
{
    using Actcon;
    using Codex.Home;
    using CONSTPARAM;
    using UnityEngine;
    using UnityEngine.UI;

    public class CumlativaDirector : MonoBehaviour
    {
        /// <summary>
        /// CumulativeLogin waits this long after starting the get animation before moving both
        /// panels.
        /// </summary>
        public const float ACTIONWAIT = 2.1f;

        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private Text dayText;
        [SerializeField]
        private Text itemText;
        [SerializeField]
        private LoginGetAnimation getAnimation;

        private int actionID;
        private int loginID;

        public void ChangeLoginData(LoginExtraData data, int days)
        {
            itemImage.sprite = data.rewardData.Sprite();
            itemImage.material = data.rewardData.Material();
            itemText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.HOME_LOGINBONUS_D_06, data.rewardData.Name(), data.Num.ToString());
            dayText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.HOME_LOGINBONUS_D_05, days.ToString());
        }

        public void DontGetItem()
        {
        }

        /// <summary>
        /// The animation object is hidden first, then shown again and started after a 0.5 delay, so
        /// each call starts it from a hidden state.
        /// </summary>
        public void dataSetting()
        {
            getAnimation.gameObject.SetActive(false);
            LeanTween.delayedCall(0.5f, () =>
            {
                getAnimation.gameObject.SetActive(true);
                getAnimation.StartAnimation(null);
            });
        }

        private void ChangeItemImage(Sprite image)
        {
            itemImage.sprite = image;
        }

        private void SetReceiptAlready()
        {
        }
    }
}
