/*
 * Fills one notice row from an info entry: date, title, category icon, "new" state and an optional
 * banner image downloaded from a URL. Both the banner and the detail buttons, as well as
 * ViewDetail, follow the same path. They clear the new flag and reuse cached detail data if
 * present; otherwise they request the detail by id, cache the response, hide the new icon and ask
 * the manager to show it in a web view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections;
using UniRx;

namespace Codex
{
    public class NoticeCell : Object2D
    {
		[SerializeField] private Button detailButton;
		[SerializeField] private Image newIcon;
        [SerializeField] private Text message;

        [SerializeField] private Image banner;
        [SerializeField] private Button bannerButton;

		[SerializeField] private Image noticeTypeicon;
		[SerializeField] private Text DayText;
		[SerializeField] private LayoutElement toplayout;

		public PrefData.noticeType type = PrefData.noticeType.ALL;

		private UniRx.CompositeDisposable dispose;

		/// <summary>
		/// Detail data cached after the first fetch, so later opens skip the request.
		/// </summary>
		private info_entry_t m_data = null;
		private info_entry_t tempparam = null;

		private PrefData p_data = null;

		/// <summary>
		/// Does all its work on the first step and then ends. It is a coroutine only so callers can
		/// yield on it.
		/// </summary>
		public IEnumerator SetData(info_entry_t data , NoticeManager manager , PrefData prefdata)
        {
			p_data = prefdata;
			if(!p_data.isNew)
			{
				newIcon.gameObject.SetActive( false );
			}

            banner.gameObject.SetActive(false);
            noticeTypeicon.gameObject.SetActive(false);
            DayText.text = manager.GetInformationTime(data.startAt);
			m_data = data;
            message.text = m_data.infoTitle;
			type = data.GetNoticeType();
			noticeTypeicon.sprite = SpriteLoader.loadSprite( data.GetCategoryIcon() );
			noticeTypeicon.gameObject.SetActive(true);

			// With a banner URL, the title text is cleared and the top spacing shrinks to 6. The
			// banner is shown only if the download has no error, yields a texture, and the banner
			// image still exists.
			if (! String.IsNullOrEmpty(data.infoImageUrl))
            {
                message.text = string.Empty;
				toplayout.preferredHeight = 6;
				dispose = new UniRx.CompositeDisposable ();
				ObservableWWW.GetWWW(data.infoImageUrl).Subscribe (
				www => {
						if (string.IsNullOrEmpty (www.error) && www.textureNonReadable != null && banner != null) {
							banner.sprite = www.textureNonReadable.CreateSprite ();
							banner.gameObject.SetActive( true );
						}
					} 
				)
				.AddTo( dispose );
            }

            // The new flag in the preference data is cleared on click, before any detail is
            // fetched.
            bannerButton.OnClickAsObservable().Subscribe(_ => {
				p_data.isNew = false;
                if (tempparam != null)
                {
                    manager.ShowWebView(tempparam);
                }
                else
                {
                    ObservableJRpc.GetInfoDetailData((int)data.infoId).Subscribe(nulldata =>
                    {
						newIcon.gameObject.SetActive( false );

						tempparam = DATAPOOL.ROOT.information_detail_get.responseBody;
                        manager.ShowWebView(tempparam);
                    }).AddTo(gameObject);
                }
            }).AddTo(gameObject);


			detailButton.OnClickAsObservable().Subscribe(_ => {
				p_data.isNew = false;
                if (tempparam != null)
                {
                    manager.ShowWebView(tempparam);
                }
                else
                {
                    ObservableJRpc.GetInfoDetailData((int)data.infoId).Subscribe(nulldata =>
                    {
						newIcon.gameObject.SetActive( false );

						tempparam = DATAPOOL.ROOT.information_detail_get.responseBody;
                        manager.ShowWebView(tempparam);
                    }).AddTo(gameObject);
                }
            }).AddTo(gameObject);

			yield break;
		}

		/// <summary>
		/// Opens the detail in the same way the buttons do, for use by code outside the row, keyed
		/// on the stored entry's id.
		/// </summary>
		public void ViewDetail( NoticeManager manager ){

			p_data.isNew = false;
			if(tempparam != null)
			{
				manager.ShowWebView(tempparam);
			}
			else
			{
				ObservableJRpc.GetInfoDetailData(m_data.infoId).Subscribe(nulldata =>
					{
						newIcon.gameObject.SetActive( false );

						tempparam = DATAPOOL.ROOT.information_detail_get.responseBody;
						manager.ShowWebView(tempparam);
					}).AddTo(gameObject);
			}
		}
      
		/// <summary>
		/// Cancels a banner download that is still pending. The click subscriptions end through
		/// AddTo(gameObject).
		/// </summary>
		protected override void OnDestroy()
		{
			if( dispose != null ){
				dispose.Dispose();
			}
			base.OnDestroy();
		}
    }
}
