/*
 * Fills one reward row of a present dialog from a HomeExtraData: name, count, icon sprite and
 * material, plus an element icon for real guardians and a background for guardian orbs.
 */
using UnityEngine;
using UnityEngine.UI;
using Codex.Home;

namespace Codex
{
	public class PresentRewardDialogCell : MonoBehaviour
	{
		[SerializeField]
		private Text rewardText;
		[SerializeField]
		private Text rewardNum;
		[SerializeField]
		private Image itemImage;
		[SerializeField]
		private Image itemBg;
		[SerializeField]
		private HomeExtraData reward;
		[SerializeField]
		private Image elementImage;

		public void SetReward(HomeExtraData data)
		{
			reward = data;
			rewardText.text = reward.Name();
			rewardNum.text = string.Format("x{0}", reward.Num);
			// The count label shows only for quantities above one, so a single item shows no "x1".
			rewardNum.enabled = (reward.Num > 1);
			itemImage.sprite = reward.Sprite();
			itemImage.material = reward.Material();
			if (data.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL)
			{
				elementImage.sprite = (data.rewardData as Datapool.Staticdata.Player_guardian).elementSprite();
				elementImage.enabled = true;
			}

			if (data.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB) 
			{
				itemBg.gameObject.SetActive (true);
			}
		}
	}
}
