/*
 * A list cell for a mini gacha. CreateView configures the draw buttons from the group's titles,
 * loads the frame and picture sprites one after the other, and wires the detail button to open a
 * dialog for the group's detail page. Clicks from every draw button are merged into a single
 * stream, and the buttons can be switched on or off together with the detail button. OnDestroy
 * releases the sprite and field references.
 */
using Codex;
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class MiniGachaView : Object2D,IGachaCell
    {    
        //Bannerの画像
        [SerializeField] Image Picture;
         //Bannerの枠
		[SerializeField] Image Banner;
        /// <summary>
        /// 説明書画面を開くボタン
        /// </summary>
        [SerializeField] Button DetailButton;
        /// <summary>
        /// ガチャを引くボタン
        /// </summary>
        [SerializeField] GachaButton[] GachaButtons;
        [SerializeField] GameObject detailDialog;


        #region IGachaCell implementation


        public IEnumerator CreateView (GachaData data)
        {
            Codex.CodexUtil.DLog ("MiniGacha" +data.group.gacha_group_title);
            SetUpButton (data);
            // The frame comes from the banner directory, while the picture comes from the fixed
            // "IMG/Gachaimg/" folder. The frame sprite is set before the picture starts loading.
            string path = BannerInfoExtension.GetBannerImageDirectoryPath(1);
           yield return AssetLoader.loadSprite (path+ data.group.gacha_banner_main).StartAsCoroutine (
                sp => Banner.sprite = sp);
           yield return AssetLoader.loadSprite ("IMG/Gachaimg/" + data.group.gacha_banner_sub).StartAsCoroutine (
                sp => Picture.sprite = sp);

            // Each click opens the dialog with the detail URL plus the group's detail_html. The
            // subscription ends with this object.
            DetailButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SingletonBase<ScreenManager>.Instance.ShowDialog(detailDialog, DatapoolApi.GACHA_DETAIL_URL + data.group.detail_html);
            }).Subscribe().AddTo(this);
        }
        /// <summary>
        /// The single-draw title is picked by state. Any other state leaves it null, which logs an
        /// error and sets neither button.
        /// </summary>
        void SetUpButton(GachaData data)
        {
            Gacha_title singleTitle = null;
            Gacha_title multiTitle = null;
            switch (data.state)
            {
                case GACHA_STATE.NORMAL:
                    singleTitle = data.titles.FirstOrDefault(x => x.consume_type == (int)GACHA_CONSUME_TYPE.QUPON || x.consume_type == (int)GACHA_CONSUME_TYPE.ANIMA);
                    break;
                case GACHA_STATE.DAILY:
                    singleTitle = data.titles.FirstOrDefault(x => x.consume_type == (int)GACHA_CONSUME_TYPE.ANIMA_DAILY);
                    break;
                case GACHA_STATE.TICKET:
                    singleTitle = data.titles.FirstOrDefault(x => x.consume_type == (int)GACHA_CONSUME_TYPE.TICKET);
                    break;
            }

            if (singleTitle == null)
            {
                CodexUtil.ELog(string.Format("singleTitle is Null [group] {0}. [state] {1}", data.group, data.state));
                return;
            }

            GachaButtons[0].SetData(singleTitle, data.group);

            // The multi-draw title is the first title that is not a single draw, whatever the
            // state. The second button is left unset when there is none.
            multiTitle = data.titles.FirstOrDefault(x => x.bulkdraw != (int)GACHA_BULKDRAW_FLAG.SINGLE);

            if (multiTitle != null)
                GachaButtons[1].SetData(multiTitle, data.group);
        }
        /// <summary>
        /// Emits the GachaData of whichever button was clicked.
        /// </summary>
        public IObservable<GachaData> OnClickGachaButtonAsObservable()
        {
            return GachaButtons.Select(b => b.OnClickAsObservable()).Merge();
        }
        /// <summary>
        /// Only each Button component's enabled flag changes; the buttons stay active and visible.
        /// </summary>
        public void SetActiveGachaButtons(bool enable = true)
        {
            GachaButtons.Select(x => x.GetComponent<Button>()).ForEach(b =>
            {
                b.enabled = enable;
            });
            SetActiveInfomationButtons(enable);
        }

        public void SetActiveInfomationButtons(bool enable = true)
        {
            DetailButton.enabled = enable;
        }
        #endregion
		/// <summary>
		/// Clears sprite references before dropping the fields, so the images no longer hold the
		/// loaded sprites.
		/// </summary>
		protected override void OnDestroy ()
		{
			if(Banner != null)
			{
				Banner.sprite = null;
			}
			if(Picture != null)
			{
				Picture.sprite = null;
			}
			Picture = Banner = null;
			DetailButton = null;
			detailDialog = null;
			if (GachaButtons != null) {
				for (int i = 0; i < GachaButtons.Length; i++) {
					GachaButtons [i] = null;
				}
			}
				
			GachaButtons = null;
			base.OnDestroy ();
		}
    }
}
