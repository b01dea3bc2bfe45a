/*
 * Shows one reward in a dialog row. It stores the CodexRewardData and always sets the name and
 * sprite, but fills the count only for magic stones, tickets and guardian orbs and clears it for
 * every other reward type.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Codex.Home;
using Datapool.Staticdata;

namespace Codex
{
	public class PresentCellDialog : MonoBehaviour{
		//説明
		[SerializeField]
        private Text rewardText;
		//数
		[SerializeField]
		private Text rewardNum;
        ///アイコン
        [SerializeField]
        private Image itemImage;

        [SerializeField]
		private CodexRewardData reward;

		public void SetReward(CodexRewardData data){
			reward = data;
			if (data.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_MAGICSTONE || data.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_TICKET
				|| data.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB) {
				rewardText.text = reward.Name ();//高画質版にしているのです
				rewardNum.text = reward.NumStr ();
				itemImage.sprite = reward.Sprite ();
			} else {
				rewardText.text = reward.Name ();//高画質版にしているのです
				rewardNum.text = string.Empty;
				itemImage.sprite = reward.Sprite ();
			}

		}


	}
}
