/*
 * Drives one day cell of a login reward grid. DataSetting fills the cell from the first reward of
 * that day and stores its sprite, material, count, name and tip on public fields. onClickCellInfo
 * turns button clicks into a stream of this component, filtered by clickEnable. SetReceiptAlready
 * and ResetReceiptAlready show or hide the dimmed overlay and the received mark.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class LoginWinningDirector : MonoBehaviour
    {
        [SerializeField] Image bgImage;
        [SerializeField] Image getImage;
        [SerializeField] Button selfButton;

        [SerializeField] Image itemImage;
        [SerializeField] Text loginNumber;

        public LoginWinningDirector _info;
        public int loginID;

        public int itemNum;

        public Sprite itemSprite;
        public Material itemMaterial;
        public string itemName = string.Empty;

        private bool clickEnable = true;
        public string tips = string.Empty;

        /// <summary>
        /// Emits the component found on this GameObject for each click, and drops clicks while
        /// clickEnable is false.
        /// </summary>
        public IObservable<LoginWinningDirector> onClickCellInfo()
        {
            return selfButton.OnClickAsObservable().Select(_ =>
            {
                return gameObject.GetComponent<LoginWinningDirector>();
            }).Where(_ =>
            {
                return clickEnable;
            });
        }

        //ItemCellから情報をセット
        public void DataSetting(int day, Home.LoginExtraData[] data, string tipsStr)
        {
            loginID = day;
            // Only data[0] is read, so an empty array throws IndexOutOfRangeException.
            var image = data[0].rewardData.Sprite();
            var material = data[0].rewardData.Material();

            itemImage.sprite = image;
            itemImage.material = material;

            itemSprite = image;
            itemMaterial = material;

            itemNum = data[0].Num;
            itemName = data[0].rewardData.Name();
            tips = tipsStr;

            // The "D2" format pads to two digits, so day 7 shows as "07".
            loginNumber.text = loginID.ToString("D2");
        }

        void ChangeItemImage(Sprite image)
        {
        }



        public void SetReceiptAlready()
        {
            //色を灰色に
            Color col = new UnityEngine.Color(0, 0, 0, 0.75f);
            bgImage.color = col;
            bgImage.gameObject.SetActive(true);
            getImage.gameObject.SetActive(true);
        }

        public void ResetReceiptAlready()
        {
            Color col = new UnityEngine.Color(0, 0, 0, 0);
            bgImage.color = col;
            bgImage.gameObject.SetActive(false);
            getImage.gameObject.SetActive(false);
        }
    }
}
