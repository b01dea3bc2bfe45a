/*
 * A UI row that shows a name label and hands the rank, empty-slot and locked flags on to a nested
 * small rank cell. Type holds a value from 1 to 6, which can be set from the Inspector context
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex.Matching
{
	public class MatchingGearRankCellL : Object2D
	{
		[SerializeField]
		private Text NameText;

		[SerializeField]
		private MatchingGearRankCellS RankCell;

		/// <summary>
		/// Each of these context-menu actions, named on Type, sets Type to one fixed value.
		/// </summary>
		private void Head()
		{
			Type = 1;
		}

		private void Neck()
		{
			Type = 2;
		}

		private void Body()
		{
			Type = 3;
		}

		private void Arm()
		{
			Type = 4;
		}

		private void Leg()
		{
			Type = 5;
		}

		private void Other()
		{
			Type = 6;
		}

		[ContextMenuItem("Head", "Head")]
		[ContextMenuItem("Other", "Other")]
		[ContextMenuItem("Leg", "Leg")]
		[ContextMenuItem("Arm", "Arm")]
		[ContextMenuItem("Body", "Body")]
		[ContextMenuItem("Neck", "Neck")]
		public int Type;

		public void SetData(string name, string rank, bool isNone, bool isLock)
		{
			NameText.text = name;
			RankCell.SetData(rank, isNone, isLock);
		}
	}
}
