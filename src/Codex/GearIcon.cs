/*
 * Shows a gear's thumbnail on this object's image with its total-rank label.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

namespace Codex
{
	public class GearIcon : Object2D
	{
		[SerializeField]
		private Text Rank;

		public void SetData(GearInfo info) {
			this.image.sprite = info.thumbnail;
			Rank.text = info.TotalRankText;
		}
	}
}
