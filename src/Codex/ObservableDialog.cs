using System;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Shows the common dialog for a Dialogcommon row when subscribed and emits the button pressed,
	/// each time one is pressed, until the dialog is closed.
	/// </summary>
	public static class ObservableDialog
	{
		public const string CommonDialogPrefab = "CommonDialog";
		public const string WebViewDialogPrefab = "WebViewDialog";
		public const string ShortageItemDialogPrefab = "ShortageItemDialog";

		public static IObservable<DialogButton> Create(CONSTPARAM.Dialogcommon.ENUM_ID id, params object[] args)
		{
			return Observable.Defer(() =>
			{
				var row = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon, (int)id);
				if (row == null)
				{
					return Observable.Throw<DialogButton>(new Exception("Dialogcommon not found: " + id));
				}
				return Create(row, args);
			});
		}

		public static IObservable<DialogButton> Create(this Datapool.Staticdata.Dialogcommon row, params object[] args)
		{
			// A shortage of coins has a dialog of its own (ShortageItemDialog): its message (the
			// prefab's) takes the text given, Yes leads to the shop and No closes it.
			if (row.ID == CONSTPARAM.Dialogcommon.DEF_ID.COIN_SHORTAGE)
			{
				return ScreenManager.Instance.ShowDialog(ShortageItemDialogPrefab)
					.Do(go => go.GetComponent<ShortageItemDialog>().SetText(null, args.Length > 0 ? args[0] as string : string.Empty))
					.Where(_ => false).Select(_ => DialogButton.OK);
			}
			return Observable.Create<DialogButton>(observer =>
			{
				// The ShowDialog stream runs the dialog's lifecycle until it is shown, so it is kept
				// subscribed (disposing it early would stop that coroutine).
				var disposables = new CompositeDisposable();
				ScreenManager.Instance.ShowDialog(CommonDialogPrefab, new CommonDialogParams(row, args))
					.Subscribe(go =>
					{
						var dialog = go.GetComponent<CommonDialog>();
						// A dialog gives one answer: the stream ends with it.
						dialog.OnClickAsObservable().Take(1).Subscribe(observer).AddTo(disposables);
					}, observer.OnError)
					.AddTo(disposables);
				return disposables;
			});
		}

		/// <summary>A one-button dialog with a title sprite name and a ready message.</summary>
		public static IObservable<DialogButton> Create(string title, string message)
		{
			var row = new Datapool.Staticdata.Dialogcommon
			{
				title = title,
				message = message,
				message_eng = message,
				button_center = string.Empty,
			};
			return Create(row);
		}

		/// <summary>Shows a web page in a dialog; emits the dialog once it is shown.</summary>
		public static IObservable<GameObject> CreateWebView(string url, string title)
		{
			return ScreenManager.Instance.ShowDialog(WebViewDialogPrefab, new WebViewDialogParams(url, title));
		}
	}
}
