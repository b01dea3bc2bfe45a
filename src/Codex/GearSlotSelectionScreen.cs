/*
 * Dialog that shows one gear's main slot and sub slots in base or material mode and reports which
 * sub slot button is clicked. The opener passes a GearSlotSelectSetting as Argument, and
 * BeforeInitializeScreen reads it and fills the panel. Callers subscribe to OnClickSlotButton or
 * OnCloseButton for the result.
 */
using CodexInfoParam;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GearSlotSelectSetting
	{
		public GearInfo info;
		public bool isBase;

		public GearSlotSelectSetting( GearInfo _info, bool _isBase)
		{
			info = _info;
			isBase = _isBase;
		}
	}

	public class GearSlotSelectionScreen :ScreenBase
	{
		const int BASE_SET = 1;

		[SerializeField] Image Title;
		[SerializeField] GameObject BaseTitle;
		[SerializeField] GameObject MaterialTitle;
		[SerializeField] Text GearName;
		[SerializeField] Text MainSlotExplain;
		[SerializeField] Text MainSlotRank;
		[SerializeField] Text TotalRank;
		[SerializeField] Text Explain;
		[SerializeField] Image TypeIcon;
		[SerializeField] Image GearIcon;
		[SerializeField] GearSlotCell[] SubSlots;
		[SerializeField] Button CloseButton;

		bool isBase = false;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// Argument must be a non-null GearSlotSelectSetting. Its isBase flag picks the title
			// sprite, the heading, the explanation text and which empty slots can be chosen.
			var setting = Argument as GearSlotSelectSetting;
			isBase = setting.isBase;
			GearInfo info = setting.info;
			Title.sprite = SpriteLoader.loadSprite(isBase ? "dialog_title118" : "dialog_title119");
			BaseTitle.SetActive( isBase );
			MaterialTitle.SetActive( !isBase );
			GearName.text = info.Name;

			MainSlotExplain.text = info.gearMainProc.ProcValueText();
			MainSlotRank.text = info.gearMainProc.rankText();

			TotalRank.text = info.TotalRankText;

			TypeIcon.sprite = info.typeIcon;
			GearIcon.sprite = info.thumbnail;

			Explain.text = TextLocalize.GetLocalizeText( isBase ? CONSTPARAM.Screen_text.ENUM_ID.SLOT_SELECT_TEXT_0 : CONSTPARAM.Screen_text.ENUM_ID.SLOT_SELECT_TEXT_1);

			foreach( var slot in SubSlots.Indexed() )
			{
				var data = info.gearSubProc[slot.Index];
				// No index is passed, so each cell gets -1 and none is highlighted unless its own
				// index is -1.
				slot.Element.Create(info, data, ButtonEnable(data.SlotState()));
			}
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		bool ButtonEnable(SLOT_STATE state)
		{
			switch (state)
			{
				case SLOT_STATE.FILL:
					return true;
				case SLOT_STATE.EMPTY:
					// Empty slots are selectable only in base mode; filled slots always are, and
					// locked slots never are.
					return isBase;
				case SLOT_STATE.LOCK:
				default:
					return false;
			}
		}

		public IObservable<Unit> OnCloseButton()
		{
			return CloseButton.OnClickAsObservable();
		}

		public IObservable<GearInheritanceData> OnClickSlotButton()
		{
			return Observable.Merge( 
				SubSlots.Select( slot => slot.OnClickButtonAsObservable())
			)
				.Do( _ => SingletonBase<ScreenManager>.Instance.CloseDialog(false));
		}
	}
}
