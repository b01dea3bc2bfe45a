/*
 * Fills one present-box row from a reward and its box entry, and exposes the accept button as a
 * stream of that entry. SetParam decides the expired look and the button visibility, resolves the
 * description from the entry's cause through static data tables, builds the name line, and sets
 * the elapsed-time label through LastLoginTimeSet. The entry is stored at the end of SetParam, and
 * OnClickAsObservable emits whatever entry is stored at click time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Codex.Home;


namespace Codex
{
    public class PresentCell : Object2D
    {
        [SerializeField]
        private Text presentDescription;
        [SerializeField]
        private Text presentName;
        [SerializeField]
        private Text presentNums;
        [SerializeField]
        private Text unit;
        [SerializeField]
        private Text receiveNot;
        [SerializeField]
        private GameObject LastLoginMinute;
        [SerializeField]
        private GameObject LastLogin;
        [SerializeField]
        private GameObject LastLoginDay;
        [SerializeField]
        private Text LastLoginMinuteText;
        [SerializeField]
        private Text LastLoginText;
        [SerializeField]
        private Text LastLoginDayText;

        [SerializeField]
        private Button acceptanceButton;

        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private Image itemBg;
        [SerializeField]
        private Image guardianImage;
        [SerializeField]
        private Image elementImage;
        [SerializeField]
        private Image periodOut;


		presentbox_enum_box_t statsData;

        public void SetParam(HomeExtraData item, presentbox_enum_box_t stats, GameObject presentScreen = null,bool isUnreads=false)
        {
            // A row that is not unread hides the accept button and shows the period image. An
            // unread expired row also shows the image, while an unread live row leaves the image's
            // enabled state as it was.
            if(!isUnreads){
                acceptanceButton.gameObject.SetActive(false);
                periodOut.enabled = true;
            } else if(stats.is_expire == 1){
                periodOut.enabled = true;
            }
			// An expired row gets the h_09 sprite and no accept button. It also sends
			// ObservableJRpc.OpenPresent for its box id, with that subscription bound to this
			// cell's lifetime.
			if (stats.is_expire == 1) {
                periodOut.sprite = SpriteLoader.loadSprite("h_09");
				acceptanceButton.gameObject.SetActive (false);
				ObservableJRpc.OpenPresent (stats.box_id).Subscribe ().AddTo (gameObject);

			} else {
                // A live row gets the h_08 sprite and hides the not-received label.
                periodOut.sprite = SpriteLoader.loadSprite("h_08");
                receiveNot.gameObject.SetActive(false);
				//期限切れじゃない。
			}
            string category = string.Empty;
            presentbox_enum_box_t_cause presentcause = stats.cause;
            // A null cause leaves the description empty.
            if(presentcause != null)
            {
                //-1は特別
                switch(presentcause.id){
                        // Id -1 carries its own text in jp and en. Other ids select a static table
                        // by the cause type t, and a lookup that finds nothing keeps the
                        // description empty.
                        case -1:
                            if(ApplicationManager.IsJpApp){
                            category = presentcause.jp;
                        }else{
                            category = presentcause.en;
                        }
                    break;
                        default:
                        switch(presentcause.t){
                            case 1:
                                //ログインボーナス新規
                                var logbonus = DatapoolFinderEx.findById<Datapool.Staticdata.Loginbonus_group, int>(DATAPOOL.ROOT.Loginbonus_group, presentcause.id);
                                if(logbonus != null)
                                {
                                    string category_name = logbonus.catalog_tab;
                                    var textInfo = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
                                    // The tab name is title-cased with the current culture before
                                    // the catalog lookup, so "daily bonus" becomes "Daily Bonus".
                                    // The dictionary keys must match that form.
                                    category_name = textInfo.ToTitleCase(category_name);
                                    var temp = DatapoolFinderEx.findById<Dictionary<string, Datapool.Staticdata.Loginbonus_catalog_dict>, string>(DATAPOOL.ROOT.Loginbonus_catalog_dict, category_name);
                                    Datapool.Staticdata.Loginbonus_catalog_dict msg = null;
                                    // Takes the first catalog entry whose days equals opt as an
                                    // integer. Convert.ToInt32 throws on a value it cannot
                                    // convert.
                                    msg = temp.Where(x => x.Value.days == Convert.ToInt32(presentcause.opt)).Select(x => x.Value).FirstOrDefault();
                                    if (msg != null)
                                        category = msg.message;
                                }
                                break;
                            case 2:
                                //ファーストミーティング
                                var meetingcause = DatapoolFinderEx.findById<Datapool.Staticdata.Firstmeeting_bonus, int>(DATAPOOL.ROOT.Firstmeeting_bonus, presentcause.id);
                                if (meetingcause != null)
                                    category = meetingcause.title;
                                break;
                            // Type 3 sets no description.
                            case 3:
                                //ガーディアン
                                break;
                            case 4:
                                //IAP
                                var iapcause = DatapoolFinderEx.findById<Datapool.Staticdata.Starter_item, int>(DATAPOOL.ROOT.Starter_item,presentcause.id);
                                if (iapcause != null)
                                    category = ApplicationManager.IsJpApp ? iapcause.box_msg_jp : iapcause.box_msg_en;
                                break;
                            }
                    break;
                }
            }
			string name = string.Empty;
			string num = string.Empty;
			string unitname = string.Empty;
			// Guardian rewards use the guardian and element images and hide the item image, with
			// no unit.
			if (item.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL) {
				Datapool.Staticdata.Player_guardian guardian = item.rewardData as Datapool.Staticdata.Player_guardian;
				guardianImage.sprite = guardian.Sprite ();
				guardianImage.material = guardian.Material ();
				elementImage.sprite = guardian.elementSprite ();
                LastLoginTimeSet(stats.stamp);

				name = item.Name ();
				num = " x " + item.Num.ToString ();
				//説明欄の文取得
				presentDescription.text = category;
				unitname = string.Empty;

				itemImage.gameObject.SetActive (false);
				guardianImage.gameObject.SetActive (true);
			} else {
				//ガーディアンじゃない
				itemImage.sprite = item.Sprite ();
				itemImage.material = item.Material ();

                LastLoginTimeSet(stats.stamp);
                name = item.Name ();

				//説明欄の文取得
				presentDescription.text = category;
				// unitname is already empty and each of these checks keeps it empty. So only item
				// id 1002 ends with a unit, the localized OTHER_F_31 text.
				if (!ApplicationManager.IsJpApp) {
					unitname = string.Empty;
				}
				if (item.rewardType != CONSTPARAM.ENUM_reward_type.REWARD_POINT) {
					unitname = string.Empty;
				}
				num = " x " + item.Num.ToString ();
				if (item.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GEAR) {
					unitname = string.Empty;
				}
				if (item.rewardData.ItemId () == 1002) {
					unitname = TextLocalize.CreateText (CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_31, string.Empty);
				}
				if (item.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB) {
					itemBg.gameObject.SetActive (true);
				}
			}

			// Example: a reward named Potion with Num 3 and no unit gives "Potion x 3".
			presentName.text = name + num + unitname;
			// Stored last, so each click emits the entry from the most recent SetParam call.
			statsData = stats;
        }

        /// <summary>
        /// 受け取ってない時の経過時間を設定.
        /// </summary>
        void LastLoginTimeSet(int timestamp){
            // Elapsed time is measured against the server nowtime in userdata, not the device
            // clock.
            var presentTime = DATAPOOL.ROOT.userdata.ap.nowtime;
            //ここで経過時間を
            TimeSpan time = TimeUtils.GetRemainingTime(timestamp,presentTime);
            // Shows only the largest non-zero unit. 2 days 5 hours shows the day label with 2, and
            // 3 hours 40 minutes shows the hour label with 3.
            if(time.Days != 0)
            {
                LastLoginDayText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_08,time.Days.ToString());
                LastLoginDay.gameObject.SetActive(true);
                LastLogin.gameObject.SetActive(false);
                LastLoginMinute.gameObject.SetActive(false);
                    return;
            }
            if (time.Hours != 0)
            {
                LastLoginText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_A_09, time.Hours.ToString());
                LastLoginDay.gameObject.SetActive(false);
                LastLogin.gameObject.SetActive(true);
                LastLoginMinute.gameObject.SetActive(false);
                    return;
            }
            if(time.Minutes != 0)
            {
                LastLoginMinuteText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, time.Minutes.ToString());
                LastLoginDay.gameObject.SetActive(false);
                LastLogin.gameObject.SetActive(false);
                LastLoginMinute.gameObject.SetActive(true);
                    return;
            }
            else {
                // Under one minute still shows 1 minute, so the label never reads 0.
                LastLoginMinuteText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, "1");
                LastLoginDay.gameObject.SetActive(false);
                LastLogin.gameObject.SetActive(false);
                LastLoginMinute.gameObject.SetActive(true);
                    return;
            }
    
        }


		public IObservable<presentbox_enum_box_t> OnClickAsObservable()
		{
            return acceptanceButton.OnClickAsObservable().Select(_ => statsData);
		}
    }
}
