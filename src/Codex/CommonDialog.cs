/*
 * Turns one Dialogcommon row into a dialog and its presses into a stream of DialogButton values.
 * The row and the message arguments come in through Argument as CommonDialogParams, and
 * BeforeInitializeScreen reads them once to size the window, fill the texts and show and bind the
 * buttons. Every press and the back key go through the one onClick subject, which OnDestroy
 * completes.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Codex.Operation;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>What ObservableDialog hands the common dialog: a Dialogcommon row and its message arguments.</summary>
	public class CommonDialogParams
	{
		public Datapool.Staticdata.Dialogcommon row;
		public object[] args;

		public CommonDialogParams(Datapool.Staticdata.Dialogcommon row, object[] args)
		{
			this.row = row;
			// A null args becomes an empty array, so FormatMessage can read its Length unchecked.
			this.args = args ?? new object[0];
		}
	}

	/// <summary>
	/// The dialog behind ObservableDialog: shows a Dialogcommon row (title sprite, message with its
	/// arguments, the left/right/centre/close buttons the row asks for) and reports each press. It
	/// does not close itself: the caller closes it through ScreenManager.CloseDialog.
	/// </summary>
	public class CommonDialog : ScreenBase
	{
		[SerializeField] private DialogCommon window;
		[SerializeField] private Image titleImage;
		[SerializeField] private Text titleText;
		[SerializeField] private Text messageText;
		[SerializeField] private Button buttonLeft;
		[SerializeField] private Button buttonRight;
		[SerializeField] private Button buttonCenter;
		[SerializeField] private Text buttonCenterText;
		[SerializeField] private Button closeButton;

		private readonly Subject<DialogButton> onClick = new Subject<DialogButton>();

		public IObservable<DialogButton> OnClickAsObservable()
		{
			return onClick.AsObservable();
		}

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			var param = Argument as CommonDialogParams;
			// Without a row nothing is bound, so only the back key can emit.
			if (param == null || param.row == null)
			{
				CodexUtil.ELog("CommonDialog: no Dialogcommon row");
				yield break;
			}
			var row = param.row;

			if (window != null)
			{
				window.windowSize = (DialogWindowSize)row.dialog_size;
				window.SetDialogWindowSize();
			}

			if (titleImage != null && !string.IsNullOrEmpty(row.title))
			{
				titleImage.sprite = SpriteLoader.loadSprite(row.title);
			}
			if (titleText != null)
			{
				titleText.text = row.title ?? string.Empty;
			}

			if (messageText != null)
			{
				string format = CodexFlags.IS_LANGUAGE_JP || string.IsNullOrEmpty(row.message_eng) ? row.message : row.message_eng;
				messageText.text = FormatMessage(format ?? string.Empty, param.args);
				if (row.font_size > 0)
				{
					messageText.fontSize = row.font_size;
				}
			}

			bool hasLeft = row.is_button_left != 0;
			bool hasRight = row.is_button_right != 0;
			// A row asking for neither side button still gets the centre one: is_button_left 0,
			// is_button_right 0 and no button_center shows one OK button with its prefab label.
			bool hasCenter = !string.IsNullOrEmpty(row.button_center) || (!hasLeft && !hasRight);
			Bind(buttonLeft, hasLeft, DialogButton.BUTTON_L);
			Bind(buttonRight, hasRight, DialogButton.BUTTON_R);
			Bind(buttonCenter, hasCenter, DialogButton.OK);
			Bind(closeButton, row.is_close_button != 0, DialogButton.NegativeButton);
			if (buttonCenterText != null && !string.IsNullOrEmpty(row.button_center))
			{
				buttonCenterText.text = row.button_center;
			}
		}

		private void Bind(Button button, bool visible, DialogButton result)
		{
			if (button == null)
			{
				return;
			}
			button.gameObject.SetActive(visible);
			// Hidden buttons are subscribed too; AddTo ends each subscription with this dialog.
			button.OnClickAsObservable()
				.Subscribe(_ => onClick.OnNext(result))
				.AddTo(this);
		}

		private static string FormatMessage(string format, object[] args)
		{
			// With no arguments braces in the text are never parsed; a format asking for more
			// arguments than given, such as {2} with two, throws FormatException and the raw text
			// is shown.
			if (args.Length == 0)
			{
				return format;
			}
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format;
			}
		}

		public override void onBackPressed()
		{
			onClick.OnNext(DialogButton.BUTTON_BACK);
		}

		protected override void OnDestroy()
		{
			// Completing the subject lets subscribers to OnClickAsObservable finish.
			onClick.OnCompleted();
			base.OnDestroy();
		}
	}
}
