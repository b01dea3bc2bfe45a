/*
 * Shows the treasure box sprite for one reward: SetReward keeps the data and sets the image from
 * CodexRewardData.TreasureBox.
 */
using UnityEngine;
using UnityEngine.UI;
using Datapool.Staticdata;

namespace Codex
{
	public class TreasureBoxItem : Object2D
	{
		[SerializeField]
		Image rewardItem;

		CodexRewardData rewardData;

		public void SetReward( CodexRewardData data )
		{
			rewardData = data;
			rewardItem.sprite = rewardData.TreasureBox();
		}
	}
} // end of namespace Codex
