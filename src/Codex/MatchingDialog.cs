/*
 * Builds the leave-room confirmation for the current screen. On screen 44, a host (multi request
 * or NPC multi) gets the host dialog and a joined guest gets the guest dialog; any other case gets
 * a stream that emits one unit at once. Each dialog closes on any button but emits only for
 * BUTTON_R, so callers go on only after that choice.
 */
using System;
using UniRx;
using UnityEngine;

using UnityEngine.ScreenManagement;
namespace Codex
{
	public sealed class MatchingDialog
	{
        private static IObservable<UniRx.Unit> CreateHostLeave()
        {
			// The match timer is paused while the host dialog is open and resumed on any button
			// press.
			DATAPOOL.ROOT.matchSetting.isPauseTimerRp.Value = true;
			return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_LEAVE_HOST)
					.Where(btn =>
					{
						DATAPOOL.ROOT.matchSetting.isPauseTimerRp.Value = false;
						SingletonBase<ScreenManager>.Instance.CloseDialog();
						return btn == DialogButton.BUTTON_R;
					})
				.AsUnitObservable();
        }

		private static IObservable<UniRx.Unit> CreateGuestLeave()
		{
			return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.ROOM_LEAVE_GUEST)
					.Where(btn =>
					{
						SingletonBase<ScreenManager>.Instance.CloseDialog();
						return btn == DialogButton.BUTTON_R;
					})
				.AsUnitObservable();
		}


		public static IObservable<UniRx.Unit> CreateMatchingDialog()
		{
			var setting = SingletonBase<ScreenManager>.Instance.CurrentScreen.setting;
			CodexUtil.DLog("screenKey = " + setting.ToString());
			if (setting.screen_key == 44)
			{
				// Host checks run before the join check, so a setting that matches both gets the
				// host dialog.
				if (DATAPOOL.ROOT.matchSetting.IsMultiReq() || DATAPOOL.ROOT.matchSetting.IsNpcMulti())
				{
					CodexUtil.DLog("return2");
					return CreateHostLeave();
				}
				else if (DATAPOOL.ROOT.matchSetting.IsMultiJoin())
				{
					CodexUtil.DLog("return3");
					return CreateGuestLeave();
				}
				else
				{
					CodexUtil.DLog("return4");
					return Observable.ReturnUnit();
				}
			}
			CodexUtil.DLog("return5");
			return Observable.ReturnUnit();
		}
	}
}
