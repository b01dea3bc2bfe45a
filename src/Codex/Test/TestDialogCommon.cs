/*
 * Shows a common dialog from the Inspector, choosing its type by parsing dialogKey into a
 * Dialogcommon enum value and filling it with up to four text parameters.
 */
using UnityEngine;
using CONSTPARAM;
using UniRx;
using System;

namespace Codex.Test {
	public class TestDialogCommon : MonoBehaviour {
		#region SERIALIZABLE VARIABLES
		[SerializeField]
		private string dialogKey = string.Empty;
		[SerializeField]
		private string p0 = string.Empty;
		[SerializeField]
		private string p1 = string.Empty;
		[SerializeField]
		private string p2 = string.Empty;
		[SerializeField]
		private string p3 = string.Empty;
		[Button("DoDialog", "ダイアログ表示")]
		public int doDialog;
		#endregion

		#region PUBLIC VARIABLES
		#endregion

		#region PRIVATE VARIABLES
		private IDisposable cancel;
		#endregion

		#region GETTERS/SETTERS
		#endregion

		#region SERIALIZABLE EVENT HANDLERS
		public void DoDialog() {
			if (dialogKey == null || dialogKey ==  string.Empty) return;
			// The key is upper-cased before matching, so it only finds enum names spelled in upper
			// case; unknown keys return silently.
			string enumKey = dialogKey.ToUpper();
			if (!Enum.IsDefined(typeof(CONSTPARAM.Dialogcommon.ENUM_ID), enumKey)) return;
			CONSTPARAM.Dialogcommon.ENUM_ID? result = Enum.Parse(typeof(CONSTPARAM.Dialogcommon.ENUM_ID), enumKey) as CONSTPARAM.Dialogcommon.ENUM_ID?;
			if (result == null) return;
			CONSTPARAM.Dialogcommon.ENUM_ID dialogType = (CONSTPARAM.Dialogcommon.ENUM_ID)result;

			// If the previous dialog is still open, disposing its subscription triggers
			// DoOnCancel, which closes it before the new one opens.
			if (cancel != null) cancel.Dispose();
			Debug.Log ("dialogType = " + dialogType);
			cancel = ObservableDialog.Create (dialogType, p0, p1, p2, p3)
				.FirstOrDefault ()
				.DoOnCancel (() => ScreenManager.Instance.CloseDialog ())
				.Subscribe (_ => ScreenManager.Instance.CloseDialog ());
		}
		#endregion
	}
}
