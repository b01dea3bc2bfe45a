/*
 * Shows one extra reward in three Text fields: the reward name, the count string from NumStr and
 * the suffix from SuffixString.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GachaOmakeReward : MonoBehaviour 
	{
		[SerializeField] Text rewardText;
		[SerializeField] Text rewardNum;
		[SerializeField] Text Sufix;
		
		public void SetItem(Codex.Gacha.GachaExtraData data)
		{
			rewardText.text = data.rewardData.Name();
			rewardNum.text = data.NumStr();
			Sufix.text = data.SuffixString();
		}
	}
}
