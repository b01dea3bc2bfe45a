/*
 * Shows one gear sub slot as filled, empty or locked, choosing text, colour and background sprite
 * from its state. Its button becomes a stream that reports the gear and this cell's serialized
 * index.
 */
using CodexInfoParam;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GearSlotCell : Object2D {
		string EMPTY_TEXT = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E_06);
		const string LOCK_TEXT = "----";

		[SerializeField] Text Explain;
		[SerializeField] Text RankText;
		[SerializeField] Button SelectButton;
		[SerializeField] Sprite FillSitaji;
		[SerializeField] Sprite lockSitaji;
		[SerializeField] int index;

		GearInfo info;

		public void Create( GearInfo info, SubSlot slot, bool isEnable, int _index = -1)
		{
			this.info = info;
			if (SelectButton != null)
				SelectButton.gameObject.SetActive(isEnable);

			RankText.text = slot.rankText();

			switch (slot.SlotState())
			{
				case SLOT_STATE.FILL:
					// With the default _index of -1, no cell is tinted unless its own index is -1.
					if(_index == index)
					{
						Explain.color = new Color32(255, 168, 00, 255);
					}else{
						Explain.color = Color.white;
					}
					Explain.text = slot.ProcValueText();
					image.sprite = FillSitaji;
				break;
				case SLOT_STATE.EMPTY:
					Explain.color = Color.grey;
					Explain.text = EMPTY_TEXT;
					image.sprite = FillSitaji;
					break;
				case SLOT_STATE.LOCK:
					RankText.enabled = false;
					Explain.color = Color.grey;
					Explain.text = LOCK_TEXT;
					image.sprite = lockSitaji;
					break;
			}

		}

		public IObservable<GearInheritanceData> OnClickButtonAsObservable()
		{
			// info is read on each click, so it is the gear from the latest Create.
			return SelectButton.OnClickAsObservable()
				.Select(_ => new GearInheritanceData(info,index));
		}
	}
}
