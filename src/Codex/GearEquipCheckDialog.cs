/*
 * Asks the player to confirm an action on the gear of the GearListCell passed as Argument, and
 * reports the choice through OnClickButtonAsObservable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Codex;

namespace Codex {
	public class GearEquipCheckDialog : ScreenBase {
		[SerializeField]
		private Button CancelButton;
		[SerializeField]
		private Button DecideButton;
		[SerializeField]
		private GearSet GearSet;

		private GearInfo info;
		private int eventType = -1;
		private const int EQUIP_GEAR = 1;
		private const int FREE_GEAR = 2;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable) {
			var cell =Argument as GearListCell;
			info = cell.info;
			GearSet.SetData(info);
			// Equipped gear gives code 1, free gear code 2.
			eventType = info.isEquip ? EQUIP_GEAR : FREE_GEAR;
			yield break;
		}

		public override IEnumerator InitialRequestData() { yield break; }

		protected override void InitializeScreen() { base.InitializeScreen(); }

		public IObservable<Tuple<GearInfo, int>> OnClickButtonAsObservable() {
			// Decide emits the gear with that code and Cancel emits it with -1, so subscribers
			// tell the three outcomes apart by the int.
			return DecideButton.OnClickAsObservable().Select(_ => Tuple.Create(info, eventType))
				.Merge(CancelButton.OnClickAsObservable().Select(_ => Tuple.Create(info, -1)));
		}
	}
}
