using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Codex;

namespace Codex.Operation
{
	/// <summary>
	/// One slot of a deck on the deck screen: shows the guardian set there (its 3D model is drawn
	/// into modelImage), opens the guardian list to change it on tap and reports a long press.
	/// </summary>
	public class GuardianDeckCell : Object2D
	{
		[SerializeField] private Button button;
		[SerializeField] private ObservableLongPointerDownTrigger longDown;
		[SerializeField] private RawImage modelImage;
		[SerializeField] private Text nameText;
		[SerializeField] private Text levelText;
		[SerializeField] private GameObject emptyMark;

		private int cellIndex;
		private PlayerGuardianInfo guardian;

		/// <summary>Position among all the deck screen's cells: deck page * 4 + slot.</summary>
		public void SetCellIndex(int index)
		{
			cellIndex = index;
		}

		/// <summary>On tap, pushes the guardian list for this slot and emits it once it is set up.</summary>
		public IObservable<GuardianDeckListScreen> onClickDeckList()
		{
			return button.OnClickAsObservable()
				.SelectMany(_ => ScreenManager.Instance.PushScreen(ScreenKey.GUARDIAN_DECK_LIST_SCREEN))
				.Select(go =>
				{
					var list = go.GetComponent<GuardianDeckListScreen>();
					list.columnIndex = cellIndex % 4 + 1;
					list.SetInfo(guardian);
					return list;
				});
		}

		/// <summary>The slot's guardian on a long press (empty slots do not emit).</summary>
		public IObservable<PlayerGuardianInfo> onLongDownAsObservable()
		{
			return longDown.OnLongPointerDownAsObservable()
				.Where(_ => guardian != null)
				.Select(_ => guardian);
		}

		public void unsetGuardian()
		{
			guardian = null;
			if (modelImage != null)
			{
				modelImage.enabled = false;
			}
			SetTexts(string.Empty, string.Empty);
			if (emptyMark != null)
			{
				emptyMark.SetActive(true);
			}
		}

		public void setGuardianInfo(PlayerGuardianInfo info)
		{
			guardian = info;
			if (info == null)
			{
				unsetGuardian();
				return;
			}
			SetTexts(info.Name, "Lv" + info.Level);
			if (emptyMark != null)
			{
				emptyMark.SetActive(false);
			}
		}

		/// <summary>The slot's model has been rendered: show it.</summary>
		public void ShowModel()
		{
			if (modelImage != null)
			{
				modelImage.enabled = guardian != null;
			}
		}

		private void SetTexts(string name, string level)
		{
			if (nameText != null)
			{
				nameText.text = name;
			}
			if (levelText != null)
			{
				levelText.text = level;
			}
		}
	}
}
