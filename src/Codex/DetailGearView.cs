/*
 * Fills a guardian's gear panel. Every child DetailGearCell is reset for the guardian, then given
 * the equipped gear whose PartsType equals its Type. SetData merges the cells' click streams: a
 * cell click opens the gear detail dialog, and a change click pushes the gear screen for that
 * part. All subscriptions end with this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using DataJson;
using UniRx;
using Unity.Linq;
using Codex;
using JALRAREN.Util;

namespace Codex {
	public class DetailGearView : Object2D {
		[SerializeField]
		private GameObject Container;
		[SerializeField]
		private GameObject GearDetailDialog;
		private PlayerGuardianInfo gdInfo;

		private bool isBattle;

		private List<DetailGearCell> gearCells = new List<DetailGearCell> ();

		public void SetData(PlayerGuardianInfo gdInfo, bool isBattle = false)
		{
			this.isBattle = isBattle;

			this.gdInfo = gdInfo;
			DataUpdete (gdInfo.EquipGears());
			OnClickCellAsObservable()
				.SelectMany(info => ScreenManager.Instance.ShowDialog(this.GearDetailDialog, info))
				.Subscribe().AddTo(gameObject);

			OnClickButtonAsObservable()
				.SelectMany(type => ScreenManager.Instance.PushScreen(screen_name_enum.GUARDIAN_GEAR, new GuardianGearScreen.GearScreenSetting(type, gdInfo)))
				.Subscribe().AddTo(gameObject);

			// Subscribing is what lets the cells' lock buttons open their dialogs.
			OnClickLockAsObservable().Subscribe().AddTo(gameObject);
		}

        public void DataUpdete(GearInfo[] data)
        {
			var cells = Container.Children().OfComponent<DetailGearCell>();
			foreach (var cell in cells) {
				cell.ResetData(gdInfo);
			}
			// Cells with no matching gear, or all cells when data is null or empty, keep the reset
			// state; when several gears match, the first wins. For helper guardians and in battle,
			// the change button is hidden.
			foreach(var cell in cells.Indexed()) {
				if (!data.NullOrEmpty()) {
					var info = data.FirstOrDefault(g => g.PartsType == cell.Element.Type);
					if(info != null) {
						cell.Element.SetData(info);
					}
				}
				if (gdInfo.isHelper || isBattle) {
					cell.Element.DisableButton();
				}
				gearCells.Add(cell.Element);
			}
        }

        private IObservable<Unit> OnClickLockAsObservable() {
			return gearCells.Select(x => x.OnClickLockButtonAsObservable()).Merge();
		}

		private IObservable<GearInfo> OnClickCellAsObservable() {
			return gearCells.Select(x => x.OnClickCellAsObservable()).Merge();
		}

		private IObservable<int> OnClickButtonAsObservable () {
			return gearCells.Select(x => x.OnClickButtonAsObservable()).Merge();
		}
    }
}
