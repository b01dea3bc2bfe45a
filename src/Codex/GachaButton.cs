/*
 * Sets up one gacha draw button for a title and group. The consume_type picks a daily, ticket,
 * single or multi layout, and each layout shows how many draws the user's balance covers, capped
 * at 99. When a balloon template is passed and the next-rares data has an entry with the title's
 * ID, a copy of the balloon is placed under the button and filled. SetData stores the title and
 * group that OnClickAsObservable later packs into the emitted GachaData, so it must run before
 * clicks are observed.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex
{
	public class GachaButton : Object2D
	{
		#region Serializable Table
		[SerializeField] private Button SelfButton;
		[SerializeField] private GameObject Badge;
		[SerializeField] private Image Icon;
		[SerializeField] private Text Count;
		[SerializeField] private Text UseNum;
		#endregion

		const int MAX_REMAINING_NUM = 99; // 残り99：仕様上の上限表示。

		private Datapool.Staticdata.Gacha_title title;
		private Datapool.Staticdata.Gacha_group group;

		public void SetData(Datapool.Staticdata.Gacha_title _title, Datapool.Staticdata.Gacha_group _group,  GachaBalloonController gachaBalloon = null)
		{
			this.title = _title;
			this.group = _group;

			this.SelfButton.gameObject.SetActive(true);

			CodexUtil.DLog(title.consume_type + " " + _title.consume_type);
			// Type 2 goes to the daily layout and 5 to the ticket layout; 3, 4 and any other value
			// fall through to single or multi, decided by bulkdraw being 1.
			switch(title.consume_type)
			{
				case 2:
					TypeDaily(title);
					break;

				case 5:
					TypeTicket(title);
					break;

				case 3:
				case 4:
				default:
					bool isSignle = (title.bulkdraw == 1);
					if(isSignle)
					{
						TypeSingle(title);
					}
					else
					{
						TypeMulti(title);
					}
					break;
			}

			if(gachaBalloon == null)
			{
				return;
			}

			if(DATAPOOL.ROOT.gacha_next_rares == null)
			{
				return;
			}

			// Only the first entry with a matching ID is used; without one no balloon is added.
			var item = DATAPOOL.ROOT.gacha_next_rares.Where(x=> x.ID == title.ID)
							.FirstOrDefault();
			if(item != null)
			{
				// The balloon is cloned as a child of this button, placed at a fixed anchored
				// offset, then filled with the matched entry.
				var cloneObject = this.SelfButton.gameObject
					.Add(gachaBalloon.gameObject, Unity.Linq.TransformCloneType.KeepOriginal);
				var cRect = cloneObject.GetComponent<RectTransform>();
				cRect.anchoredPosition = new Vector2(-96f, 41f);

				cloneObject.GetComponent<GachaBalloonController>().SetData(item, title);
			}
		}

		private void TypeSingle( Datapool.Staticdata.Gacha_title title )
		{
			// Only consume_type 4 counts as coin; any other value in this path uses friend points
			// and the mini sprites.
			bool isCoin = (title.consume_type == 4);
			this.image.sprite = SpriteLoader.loadSprite(isCoin ? "ga_botton_single" : "ga_botton_singlemini");

			int point = isCoin ? UserData.Coin() : UserData.data.friend_point;
			// Example: 2500 points at consume_num 100 gives 25 draws; 15000 points gives 150,
			// shown as 99. Integer division drops any remainder.
			int count = Mathf.Min(point / title.consume_num, MAX_REMAINING_NUM);

			this.Icon.sprite = SpriteLoader.loadSprite(isCoin ? "h_coin_icon" : "icon_fp");

			// The badge shows only when at least one draw is affordable.
			this.Badge.SetActive(count != 0);
			this.Count.text = count.ToString();
			this.UseNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_26, title.consume_num);
			this.UseNum.color = isCoin ? PrimitiveTypeExtensions.JALRAREN_Yellow : Color.white;
		}

		private void TypeMulti( Datapool.Staticdata.Gacha_title title )
		{
			bool isCoin = (title.consume_type == 4);

			image.sprite = SpriteLoader.loadSprite(isCoin ? "ga_botton_single10" : "ga_botton_singlemini10" );

			int point = isCoin ? UserData.Coin() : UserData.data.friend_point;
			int count = Mathf.Min(point / title.consume_num, MAX_REMAINING_NUM);

			Icon.sprite = SpriteLoader.loadSprite(isCoin ? "h_coin_icon" : "icon_fp");

			Badge.SetActive(count != 0);
			Count.text = count.ToString();
			UseNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_26, title.consume_num);
			UseNum.color = isCoin ? PrimitiveTypeExtensions.JALRAREN_Yellow : Color.white;
		}

		private void TypeTicket( Datapool.Staticdata.Gacha_title title )
		{
			image.sprite = SpriteLoader.loadSprite("ga_botton_single_ticket");
			int point = UserData.GachaTicket(title);
			int count = Mathf.Min(point / (title.consume_num), MAX_REMAINING_NUM);

			Icon.sprite = SpriteLoader.loadSprite("icon_ticket" + title.consume_item_id);

			Badge.SetActive(count != 0);
			Count.text = count.ToString();
			UseNum.color = Color.white;
			// The ticket count is passed into the text only in the JP app; other builds get an
			// empty string in its place.
			UseNum.text = TextLocalize.CreateText(
				CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_25,
				title.consume_num,
				( (ApplicationManager.IsJpApp) ? point.ToString() : string.Empty )
			);
		}
		
		private void TypeDaily( Datapool.Staticdata.Gacha_title title )
		{
			bool isCoin = (title.consume_type == 4);
			image.sprite = SpriteLoader.loadSprite("ga_botton_singlemini1day");


			int point = isCoin ? UserData.Coin() : UserData.data.friend_point;
			int count = Mathf.Min(point / title.consume_num, MAX_REMAINING_NUM);

			Icon.sprite = SpriteLoader.loadSprite(isCoin ? "h_coin_icon" : "icon_fp");

			// The daily layout never shows the badge and always shows a cost of "0".
			Badge.SetActive(false);
			Count.text = count.ToString();
			UseNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_26, "0");
			UseNum.color = isCoin ? PrimitiveTypeExtensions.JALRAREN_Yellow : Color.white;

			UseNum.color = isCoin ? PrimitiveTypeExtensions.JALRAREN_Yellow : Color.white;
		}

		public IObservable<GachaData> OnClickAsObservable()
		{
			// Each click builds a fresh GachaData from the title and group stored at that moment.
			return SelfButton.OnClickAsObservable()	.Select( _ =>
				{
					var data = new GachaData();
					data.group = this.group;
					data.title = this.title;
					return data;
				}		
			);
		}
    }
}
