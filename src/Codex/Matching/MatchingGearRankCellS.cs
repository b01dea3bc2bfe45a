/*
 * A small rank cell that shows one of three states: an empty-slot marker, a lock marker, or the
 * rank text. Type is set through the same Inspector context-menu actions as the larger cell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex.Matching
{
	public class MatchingGearRankCellS : Object2D
	{
		[SerializeField]
		private Text RankText;

		[SerializeField]
		private GameObject SlotNone;

		[SerializeField]
		private GameObject SlotLock;
		private void Body()
		{
			Type = 3;
		}

		private void Neck()
		{
			Type = 2;
		}

		private void Head()
		{
			Type = 1;
		}

		private void Other()
		{
			Type = 6;
		}

		private void Arm()
		{
			Type = 4;
		}

		private void Leg()
		{
			Type = 5;
		}

		[ContextMenuItem("Body", "Body")]
		[ContextMenuItem("Neck", "Neck")]
		[ContextMenuItem("Head", "Head")]
		[ContextMenuItem("Other", "Other")]
		[ContextMenuItem("Arm", "Arm")]
		[ContextMenuItem("Leg", "Leg")]
		public int Type;

		public void SetData(string rank, bool isNone, bool isLock)
		{
			// All three are hidden first, so a reused cell never keeps a state from an earlier
			// call.
			RankText.gameObject.SetActive(false);
			SlotNone.SetActive(false);
			SlotLock.SetActive(false);

			if (isNone)
			{
				SlotNone.SetActive(true);
				return;
			}

			// Empty wins over locked, and the rank shows only when both flags are false.
			if (isLock)
			{
				SlotLock.SetActive(true);
				return;
			}

			// The rank is read only on this path; the long dash is swapped for an ASCII hyphen
			// before display.
			string rank_text = rank.Replace("―", "-");
			RankText.text = rank_text;
			RankText.gameObject.SetActive(true);
		}
	}
}
