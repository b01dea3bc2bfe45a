/*
 * Opens the connection error dialog for a typed result code so its handling can be checked from
 * the Inspector.
 */
using UnityEngine;
using System;
using UniRx;

namespace Codex.Test {
	public class TestResultCode : MonoBehaviour {
		#region SERIALIZABLE VARIABLES
		[SerializeField]
		private string resultCode = string.Empty;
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
			if (resultCode == null || resultCode ==  string.Empty) return;
			if (cancel != null) cancel.Dispose();
			Debug.Log ("resultCode = " + resultCode);
			// The prefab is loaded on every call; the dialog closes when it emits a result, or
			// when the next call disposes this subscription while the dialog is still open.
			GameObject prefabConnectionError = Resources.Load<GameObject> ("Screen/Common/ConnectionErrorDialog");
			cancel = ScreenManager.Instance.ShowDialog(prefabConnectionError, new ConnectionErrorDialogParams(resultCode))
				.SelectMany(o => o.GetComponent<ConnectionErrorDialog>().SetDialogObservable())
					.DoOnCancel (() => ScreenManager.Instance.CloseDialog ())
					.Subscribe (_ => ScreenManager.Instance.CloseDialog ());
		}
		#endregion
	}
}
