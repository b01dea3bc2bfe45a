using System;
using System.Collections;
using UnityEngine;
using Codex.Operation;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>The Result_code key (an error's Message) a ConnectionErrorDialog explains.</summary>
	public class ConnectionErrorDialogParams
	{
		public string resultCode;

		public ConnectionErrorDialogParams(string resultCode)
		{
			this.resultCode = resultCode;
		}
	}

	/// <summary>
	/// Error dialog ("Screen/Common/ConnectionErrorDialog"): looks the Result_code key it was given up
	/// in the static table and shows its name and message; SetDialogObservable wires the cancel and
	/// (when given) retry buttons.
	/// </summary>
	public class ConnectionErrorDialog : ScreenBase
	{
		[SerializeField] private Text titleText;
		[SerializeField] private Text messageText;
		[SerializeField] private Button cancelButton;
		[SerializeField] private Button retryButton;

		public string ResultCode { get; private set; }

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			var param = Argument as ConnectionErrorDialogParams;
			ResultCode = param != null ? param.resultCode : string.Empty;
			Datapool.Staticdata.Result_code row = null;
			if (!string.IsNullOrEmpty(ResultCode) && DATAPOOL.ROOT.Result_code != null)
			{
				DATAPOOL.ROOT.Result_code.TryGetValue(ResultCode, out row);
			}
			if (row == null)
			{
				CodexUtil.WLog("Result_code not found : " + ResultCode);
			}
			if (titleText != null)
			{
				titleText.text = row != null ? row.name : ResultCode;
			}
			if (messageText != null)
			{
				string message = row == null ? ResultCode
					: (CodexFlags.IS_LANGUAGE_JP || string.IsNullOrEmpty(row.message_eng) ? row.message : row.message_eng);
				messageText.text = message ?? string.Empty;
			}
			yield break;
		}

		/// <summary>
		/// Closes the dialog on cancel (then runs cancel) or on retry (then runs retry; the retry
		/// button is shown only when retry is given). Emits once, after the press.
		/// </summary>
		public IObservable<Unit> SetDialogObservable(Action cancel = null, Action retry = null)
		{
			var pressed = new AsyncSubject<Unit>();
			if (retryButton != null)
			{
				retryButton.gameObject.SetActive(retry != null);
			}
			Action<Action> close = action =>
			{
				if (pressed.IsCompleted)
				{
					return;
				}
				ScreenManager.Instance.CloseDialog();
				if (action != null)
				{
					action();
				}
				pressed.OnNext(Unit.Default);
				pressed.OnCompleted();
			};
			if (cancelButton != null)
			{
				cancelButton.OnClickAsObservable().Subscribe(_ => close(cancel)).AddTo(this);
			}
			if (retryButton != null && retry != null)
			{
				retryButton.OnClickAsObservable().Subscribe(_ => close(retry)).AddTo(this);
			}
			return pressed.AsObservable();
		}
	}
}
