/*
 * Row in a reward dialog that shows a CodexRewardData's name, count text, sprite and material once
 * SetReward is called, keeping the data in a serialized field.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Codex
{
    public class RewardDialogCell : MonoBehaviour
    {
        [SerializeField]
        private Text rewardText = null;
        [SerializeField]
        private Text rewardNum = null;
        [SerializeField]
        private Image itemImage = null;

        [SerializeField]
        private Datapool.Staticdata.CodexRewardData reward = null;

        public void SetReward(Datapool.Staticdata.CodexRewardData data)
        {
            reward = data;
            rewardText.text = reward.Name();
            rewardNum.text = reward.NumStr();
            itemImage.sprite = reward.Sprite();
            itemImage.material = reward.Material();
        }
    }
}
