/*
 * WebViewDialogParams reaches the dialog as its Argument. BeforeInitializeScreen sets the title
 * sprite, starts loading the url and wires the close button to close the dialog. ViewDidAppear
 * then shows the web view, so the page can load while the screen is still opening.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class WebViewDialogParams
	{
		public string url;
		public string title;

		public WebViewDialogParams(string url, string title)
		{
			this.url = url;
			this.title = title;
		}
	}

	/// <summary>The dialog ObservableDialog.CreateWebView shows: a title sprite, a web view on the url and a close button.</summary>
	public class WebViewDialog : ScreenBase
	{
		[SerializeField] private UniWebView webView;
		[SerializeField] private Image titleImage;
		[SerializeField] private Button closeButton;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// Without a WebViewDialogParams argument nothing below runs, and the close button is
			// not hooked up either.
			var param = Argument as WebViewDialogParams;
			if (param == null)
			{
				yield break;
			}
			if (titleImage != null && !string.IsNullOrEmpty(param.title))
			{
				titleImage.sprite = SpriteLoader.loadSprite(param.title);
			}
			if (webView != null && !string.IsNullOrEmpty(param.url))
			{
				webView.Load(param.url);
			}
			if (closeButton != null)
			{
				// AddTo(this) disposes the click subscription when this component is destroyed.
				closeButton.OnClickAsObservable()
					.Subscribe(_ => ScreenManager.Instance.CloseDialog())
					.AddTo(this);
			}
		}

		public override void ViewDidAppear()
		{
			if (webView != null)
			{
				webView.Show();
			}
		}
	}
}
