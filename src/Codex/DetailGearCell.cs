/*
 * Drives one gear-part cell of a guardian's panel. ResetData shows the empty state and stores the
 * guardian. SetData then fills in a gear's name, icon, total rank and one rank row per visible
 * slot. Type picks the body part and decides how unlocking is checked, and three click streams
 * hand the change, lock and cell buttons to the owning view. ResetData must run before SetData for
 * Leg and Other, because their lock check reads the stored guardian.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;
using DataJson;
using Datapool.Interface;
using UniRx;
using Unity.Linq;
using Codex;

namespace Codex {
	public class DetailGearCell : Object2D {
		[SerializeField]
		private Image GearIcon;
		[SerializeField]
		private Image EmptyIcon;
		[SerializeField]
		private Button ChangeButton;
		[SerializeField]
		private Button SelfButton;
		[SerializeField]
		private Text NameText;
		[SerializeField]
		private Text totalRankText;
		[SerializeField]
		private Button lockButton;
		[SerializeField]
		private GameObject RankContainer;
		[SerializeField]
		private GameObject resRankCell;
		/// <summary>
		/// Part code set from the context menu: Head 1, Neck 2, Body 3, Arm 4, Leg 5, Other 6. It
		/// is compared with a gear's PartsType to place gear in this cell.
		/// </summary>
		[ContextMenuItem(nameof(Body), nameof(Body))]
		[ContextMenuItem(nameof(Arm), nameof(Arm))]
		[ContextMenuItem(nameof(Leg), nameof(Leg))]
		[ContextMenuItem(nameof(Other), nameof(Other))]
		[ContextMenuItem(nameof(Neck), nameof(Neck))]
		[ContextMenuItem(nameof(Head), nameof(Head))]
		public int Type;

		private GearInfo info;
		private PlayerGuardianInfo gdInfo;

		public void SetData(GearInfo info) {
			this.info = info;
			SelfButton.enabled = true;
			EmptyIcon.enabled = false;
			NameText.color = Color.white;
			NameText.text = info.Name;
			GearIcon.enabled = true;
			GearIcon.sprite = info.thumbnail;
			totalRankText.text = info.TotalRankText;
			// Old rank rows are destroyed first, then the main-slot row is added before any
			// sub-slot rows.
			RankContainer.Children().Destroy();
			GearRankCell original = RankContainer.Add(resRankCell).GetComponent<GearRankCell>();
			original.SetData(info.gearMainProc);
			foreach (var item in info.gearSubProc) {
				// LOCKのスロットは表示しない
				if(item.SlotState() == SLOT_STATE.LOCK)continue;

				var cell = RankContainer.Add(resRankCell).GetComponent<GearRankCell>();
				cell.SetData(item);
			}
			totalRankText.enabled = true;

			var IsUnlock = IsUnlockSlot();
			lockButton.gameObject.SetActive(!IsUnlock);
			ChangeButton.interactable = IsUnlock;
		}
		
		/// <summary>
		/// Head, Body and Arm need player skill 12 learned at the step from PSStep. Neck and
		/// unknown types fall to default and count as locked.
		/// </summary>
		private bool IsUnlockSlot() {
			switch (Type) {
				case 1:
				case 3:
				case 4:
					return DATAPOOL.ROOT.playerskill.Learned(12, PSStep());
				case 5:
					return gdInfo.IsLegGearOpen;
				case 6:
					return gdInfo.IsOtherGearOpen;
				default:
					return false;
			}
		}

		/// <summary>
		/// Number passed to the lock dialogs: the skill step for Head, Body and Arm, the guardian's
		/// open count for Leg and Other, or -1 otherwise.
		/// </summary>
		private int ReturnValue() {
			switch (Type) {
				case 1:
				case 3:
				case 4:
					return PSStep();
				case 5:
					return gdInfo.LegGearOpenNum;
				case 6:
					return gdInfo.OtherGearOpenNum;
				default:
					return -1;
			}
		}

		public void ResetData(PlayerGuardianInfo gdInfo) {
			this.gdInfo = gdInfo;
			SelfButton.enabled = false;
			EmptyIcon.enabled = true; 
			NameText.color = PrimitiveTypeExtensions.JALRAREN_Black;
			NameText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_STATUS_D_08);
			GearIcon.enabled = false;
			RankContainer.Children().Destroy();

			var IsUnlock = IsUnlockSlot();
			lockButton.gameObject.SetActive(!IsUnlock);
			ChangeButton.interactable = IsUnlock;
		}

		public void DisableButton() {
			ChangeButton.gameObject.SetActive(false);
		}

		public IObservable<Unit> OnClickLockButtonAsObservable() {
			// Leg and Other show a shortage dialog with their open count and take its first
			// result. The other parts open the skill's lock dialog for step ReturnValue().
			return lockButton.OnClickAsObservable().SelectMany(_ => Type == 5 || Type == 6 ? ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.GEAR_REBORN_SHORTAGE,ReturnValue()).AsUnitObservable().FirstOrDefault() : DATAPOOL.ROOT.playerskill.LockDialog(12, ReturnValue()));
		}

		public IObservable<int> OnClickButtonAsObservable() {
			// Clicks on a locked slot are dropped; otherwise the part code is sent on.
			return ChangeButton.OnClickAsObservable().Where(_ => IsUnlockSlot()).Select(_ => Type);
		}

		public IObservable<GearInfo> OnClickCellAsObservable() {
			// Emits only once SetData has stored gear; ResetData also disables the button.
			return SelfButton.OnClickAsObservable().Where(_ => info != null).Select(_ => info);
		}

		private int PSStep() {
			switch (Type) {
				case 1:
					return 1;
				case 3:
					return 2;
				case 4:
					return 3;
				default:
					return 1;
			}
		}

		private void Head() {
			Type = 1;
		}

		private void Neck() {
			Type = 2;
		}

		private void Body() {
			Type = 3;
		}

		private void Arm() {
			Type = 4;
		}

		private void Leg() {
			Type = 5;
		}

		private void Other() {
			Type = 6;
		}
	}
}
