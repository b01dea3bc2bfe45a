/*
 * Shows the gear that results from an inheritance: the shown GearSet is filled from the base gear
 * info of the InheritanceSetting passed as Argument, and the new-item marker is moved to the
 * vertical position of the chosen slot. The cancel button and the back/close action do the same
 * thing in the same order. Each first removes every screen-history entry whose key is not
 * GUARDIAN_GEAR, then moves to the GUARDIAN screen with a GearScreenSetting built from 7.
 */
using System;
using System.Collections;
using Datapool;
using UnityEngine.UI;
using UniRx;
using UnityEngine;
using UniRx.Triggers;
using System.Linq;

namespace Codex
{
	public class GearInheritanceDialog : ScreenBase
	{
		[SerializeField]
		private Button CancelButton;
		[SerializeField]
		private GearSet GearSet;
		[SerializeField]
		private RectTransform[] NewPos;
		[SerializeField]
		private Image NewImage;


		/// <summary>
		/// Befores the initialize screen.
		/// </summary>
		/// <returns>The initialize screen.</returns>
		/// <param name="initialRequestDataAsObservable">Initial request data as observable.</param>
		protected override IEnumerator BeforeInitializeScreen (IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			var setting = Argument as InheritanceSetting;
			GearSet.SetData (setting.BaseInfo);
			// SelectSlotIndex must be a valid index into NewPos. Only the Y value is copied, so
			// the marker keeps its own X and moves only up or down to the chosen slot.
			NewImage.rectTransform.SetAnchoredPosY(NewPos[setting.BaseInfo.SelectSlotIndex].anchoredPosition.y);
			// Do runs before SelectMany, so the history is already trimmed when SetNextScreen
			// starts.
			CancelButton.OnClickAsObservable()
					.Do(_ => SingletonBase<ScreenManager>.Instance.ScreenHistory().RemoveAll(ss => ss.screen_key != (int)SCREEN_KEY.GUARDIAN_GEAR))
				.SelectMany(_ => SetNextScreen((int)SCREEN_KEY.GUARDIAN, new GuardianGearScreen.GearScreenSetting(7)))
				.Subscribe()
				.AddTo(this);

			yield break;
		}

		/// <summary>
		/// Initials the request data.
		/// </summary>
		/// <returns>The request data.</returns>
		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		/// <summary>
		/// Initializes the screen.
		/// </summary>
		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();

		}

		public override void onBackPressed ()
		{
			// DialogのCloseBtnを押したときに発生する
			base.onBackPressed ();

			// This repeats the cancel-button path. The coroutine starts after the base back
			// handling has run.
			SingletonBase<ScreenManager> .Instance.ScreenHistory().RemoveAll(ss => ss.screen_key != (int)SCREEN_KEY.GUARDIAN_GEAR);
			SetNextScreen((int)SCREEN_KEY.GUARDIAN, new GuardianGearScreen.GearScreenSetting(7))
				.StartAsCoroutine();
		}

	}
}
