/*
 * Runs a gear list panel that several screens share. The host sets ScreenType, and parent where
 * removal is used, then calls CreateScreenAsync. That call stores the list, picks the empty text
 * and layout for the screen type, and starts a coroutine. The coroutine loads thumbnails for
 * equipping guardians, wires the sort and remove buttons, updates the counter and applies the
 * saved sort key. gearList is exposed through GearList. Each reorder or removal replaces it and
 * then calls GearHorizontalList.CreateCells, so the cells follow the current order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class GearScreenCommon : Object2D
	{
		[SerializeField]
		Button SortButton;
		[SerializeField]
		Button RemoveButton;
		[SerializeField]
		Text CurrentNum;
		[SerializeField]
		Text MaxNum;
		[SerializeField]
		Text EmptyText;
		[SerializeField]
		RectTransform ScrollMask;
		[SerializeField]
		RectTransform ScrollBar;
		[SerializeField]
		GearScrollContainer GearHorizontalList;
		[SerializeField]
		GameObject SortDialogRes;
		[HideInInspector]
		public GuardianGearScreen parent;
		[HideInInspector]
		public int ScreenType;
		public Subject<GearListCell> OnClickAsObservable;
		List<GearInfo> gearList = new List<GearInfo> ();
		public List<GearInfo> GearList {
			get {
				return gearList;
			}
			private set {
				gearList = value;
			}
		}
		/// <summary>
		/// isEquip is passed to the sort dialog. SortId is the key in use. oldSortId is the last
		/// key other than -1, which a -1 request sorts by again.
		/// </summary>
		bool isEquip = true;
		int SortId = 2;
		int oldSortId = 2;

		public IObservable<Unit> CreateScreenAsync (List<GearInfo> haves, bool isEquip)
		{
			GearHorizontalList.Screen = this;

			// The parameter hides the field here. RemoveButton visibility follows the argument,
			// even though EmptyTextChange later sets the field to false for types 7 to 9.
			this.isEquip = isEquip;
			// A new list starts with no gears picked for sale.
			ListCellManager.gearSaleChecked.Clear ();
			gearList = haves;
			EmptyTextChange ();
			SetEnableEmptyText ();
			RemoveButton.gameObject.SetActive (isEquip);
			return Observable.FromCoroutine (() => CreateScreen (haves));
		}

		/// <summary>
		/// ギアリストを表示。
		/// </summary>
		private IEnumerator CreateScreen (List<GearInfo> haves, int sortId = 1)
		{
			// Thumbnails are loaded only for gears that some guardian has equipped, and they
			// finish loading before any cells are built.
			var guardians = haves.Select (x => x.EquipGuardian ())
			                     .Where (x => x != null);
			yield return ThumbnailSpriteBatchLoader
										.LoadGuardianThumbnailSprite(guardians.Select(x => x.ID).ToArray(), GuardianThumnailType.Icon, this)
										.StartAsCoroutine ();
			// Removal sends parent.g_uid and ScreenType, then goes back one screen, so parent must
			// be set wherever this button is shown.
			RemoveButton.OnClickAsObservable ()
				.SelectMany (_ => ObservableJRpc.GearRemove (parent.g_uid, ScreenType))
				.Subscribe (_ => {
				ScreenManager.Instance.OnBackPressed ();
			}).AddTo (base.gameObject);

			SortButton.OnClickAsObservable ()
				.SelectMany (_ => ScreenManager.Instance.ShowDialog (SortDialogRes, isEquip))
				.Select (go => go.GetComponent<GearSortDialog> ())
				.SelectMany (dialog => dialog.ObservableSortKey ())
				.Subscribe (sortKey => {
				SortId = sortKey;
				// The key is stored in TemporarilySaved, so the next list opens in the same order.
				TemporarilySaved.GearSortKey = sortKey;
				gearList = SortGearInfo (SortId, gearList);
				SetEnableEmptyText ();
				GearHorizontalList.CreateCells ();
			}).AddTo (base.gameObject);

			GearNumUpdate ();
			var SortedHaves = SortGearInfo (TemporarilySaved.GearSortKey, haves);
			InitCellInfoList (SortedHaves);

		}

		/// <summary>
		/// ソートIdに応じて並び替えを実行
		/// </summary>
		/// <param name="sortType">Sort type.</param>
		private List<GearInfo> SortGearInfo (int sortType, List<GearInfo> list)
		{
			var SortedInfoList = list;
			// Case 1 sorts by PartsType ascending. Cases 2 to 6 sort by rarity, stamp, filled
			// slots, equip state or total rank, highest first. Each case breaks ties by ascending
			// Id and sets the matching sort button sprite. With rarity, (5, id 10), (5, id 3), (3,
			// id 1) becomes (5, 3), (5, 10), (3, 1).
			switch (sortType) {
			case 1:
				SortedInfoList = SortedInfoList.OrderBy (x => x.PartsType).ThenBy (x => x.Id).ToList ();
				SortButton.image.sprite = SpriteLoader.loadSprite ("g_displayorder_button_13");
				break;
			case 2:
				SortedInfoList = SortedInfoList.OrderByDescending (x => (int)x.Rare).ThenBy (x => x.Id).ToList ();
				SortButton.image.sprite = SpriteLoader.loadSprite ("g_displayorder_button_16");
				break;
			case 3:
				SortedInfoList = SortedInfoList.OrderByDescending (x => (int)x.Stamp).ThenBy (x => x.Id).ToList ();
				SortButton.image.sprite = SpriteLoader.loadSprite ("g_displayorder_button_12");
				break;
			case 4:
				SortedInfoList = SortedInfoList.OrderByDescending (x => (int)x.FillSlotNum).ThenBy (x => x.Id).ToList ();
				SortButton.image.sprite = SpriteLoader.loadSprite ("g_displayorder_button_14");
				break;
			case 5:
				SortedInfoList = SortedInfoList.OrderByDescending (x => (int)x.Equip).ThenBy (x => x.Id).ToList ();
				SortButton.image.sprite = SpriteLoader.loadSprite ("g_displayorder_button_15");
				break;
			case 6:
				SortedInfoList = SortedInfoList.OrderByDescending (x => (int)x.TotalRank).ThenBy (x => x.Id).ToList ();
				SortButton.image.sprite = SpriteLoader.loadSprite ("g_displayorder_button_17");
				break;
			// -1 sorts again by the last real key, writes the result straight into gearList and
			// rebuilds the cells.
			case -1:
				SortedInfoList = gearList = SortGearInfo (oldSortId, SortedInfoList);
				GearHorizontalList.CreateCells ();
				break;
			}
			// -1 never becomes oldSortId. An unknown key returns the given list object unchanged,
			// but it is still stored as oldSortId.
			if (sortType != -1) {
				oldSortId = sortType;
			}
			return SortedInfoList;
		}

		/// <summary>
		/// Inits the cell info list.
		/// </summary>
		/// <param name="haves">Haves.</param>
		private void InitCellInfoList (List<GearInfo> haves)
		{
			gearList = haves;
			SortId = TemporarilySaved.GearSortKey;
			gearList = SortGearInfo (SortId, gearList);
			GearHorizontalList.CreateCells ();
		}

		public void SetAllCellSelectableState (bool selectable)
		{
			GearHorizontalList.SetAllCellSelectableState (selectable);
		}

		public void UnSetSelectionIcon ()
		{
			GearHorizontalList.UnSetSelectionIcon ();
		}

		public void SetSelectionIcon ()
		{
			GearHorizontalList.SetSelectionIcon ();
		}

		/// <summary>
		/// セルを消去してリストを更新する
		/// 売却用
		/// </summary>
		/// <param name="uniqueIds">Unique identifiers.</param>
		public void RemoveCell (string[] uniqueIds)
		{
			// Gears whose uniqueId is in the sold ids are dropped, and the rest are sorted again
			// by the current key.
			gearList = gearList.Where (x => !uniqueIds.Contains (x.uniqueId)).ToList ();
			gearList = SortGearInfo (SortId, gearList);
			GearHorizontalList.CreateCells ();
		}
		/// <summary>
		/// Sets the enable empty text.
		/// </summary>
		public void SetEnableEmptyText ()
		{
			// The empty notice shows only when the list has no gears.
			EmptyText.enabled = gearList.Count == 0 ? true : false;
		}

		/// <summary>
		/// Empties the text change.
		/// </summary>
		private void EmptyTextChange ()
		{
			// Types 1 to 6 put a type-specific text inside GUARDIAN_GEAR_A_08. Types 7 to 9 use
			// GUARDIAN_GEAR_A_09 and turn off equip mode. Any other type leaves the text as it is.
			switch (ScreenType) {
			case 1:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_08, TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E07));
				break;
			case 2:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_08, TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E09));
				break;
			case 3:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_08, TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E08));
				break;
			case 4:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_08, TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E10));
				break;
			case 5:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_08, TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E11));
				break;
			case 6:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_08, TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_E12));
				break;
			case 7:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_09);
				isEquip = false;
				break;
			case 8:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_09);
				isEquip = false;
				break;
			case 9:
				EmptyText.text = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_09);
				// Type 9 also moves the scroll mask to y -240 with a height of 445, and sets the
				// scroll bar's bottom offset to 85 and its top offset to -110.
				ScrollMask.anchoredPosition = new Vector3 (ScrollMask.anchoredPosition.x, -240f, 0f);
				ScrollMask.sizeDelta = new Vector2 (ScrollMask.sizeDelta.x, 445f);
				ScrollBar.offsetMin = new Vector2 (ScrollBar.offsetMin.x, 85f);
				ScrollBar.offsetMax = new Vector2 (ScrollBar.offsetMax.x, -110f);
				isEquip = false;
				break;
			default:
				break;
			}
		}

		public void GearNumUpdate ()
		{
			int HaveGearNum = DATAPOOL.ROOT.HaveGears ().Count;
			// Types up to 6 show listed gears over owned gears. Higher types show owned gears over
			// the maximum. With 105 owned and a maximum of 100, the count turns red.
			if (ScreenType <= 6) {
				CurrentNum.text = gearList.Count.ToString ();
				MaxNum.text = "/" + HaveGearNum.ToString ();
			} else {
				CurrentNum.text = HaveGearNum.ToString ();
				MaxNum.text = "/" + DATAPOOL.ROOT.userdata.GetMaxGearNum ();
			}
			if (HaveGearNum > DATAPOOL.ROOT.userdata.GetMaxGearNum ()) {
				CurrentNum.color = Color.red;
			} else {
				CurrentNum.color = Color.white;
			}
		}
	}
}
