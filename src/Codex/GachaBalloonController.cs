/*
 * Fills a balloon's message, sprite and visibility for one gacha title from its next-rares data.
 * SetData hides the image and effect first, takes the bytry entry with the smallest c, and
 * compares that c with try_c to choose a localized text, a sprite and which parts to show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class GachaBalloonController : Object2D 
	{
		#region Serializable Table
		[SerializeField] private Image BaseImage;
		[SerializeField] private Text Message;
		[SerializeField] private GameObject BalloonEffect;
		[SerializeField] private Text EffectMessage;
		#endregion
		
		public void SetData(gacha_next_rares_t nextRares, Datapool.Staticdata.Gacha_title _title)
		{
			// Hiding first means each early return below leaves the balloon fully hidden.
			BaseImage.gameObject.SetActive(false);
			BalloonEffect.SetActive(false);

			if(nextRares == null)
			{
				return;
			}

			var firstItem = nextRares.bytry
							.OrderBy(x => x.c)
							.FirstOrDefault();

			if(firstItem == null)
			{
				return;
			}

			// rareNum only decides between the single-value and multi-value text IDs, while min,
			// the smallest value in r, fills the message.
			var rareNum = firstItem.r.Length;
			var min = firstItem.r.Min();
			string textID = string.Empty;
			string spriteSuffix = "ga_decision_5";
			bool l = false;
			bool m = false;

			// Example: c 10 with try_c 7 gives 10 - 8 = 2, the counted branch; c 8 with try_c 7
			// gives 0. A negative result matches no branch, so the text becomes empty and both
			// image and effect stay hidden.
			int drawCount = firstItem.c - (nextRares.try_c + 1);
			if(drawCount == 0 || firstItem.c == 0)
			{
				// With bulkdraw 1 the count argument is fixed at 1; otherwise the entry's n is
				// passed.
				if(_title.bulkdraw == 1)
				{
					textID = TextLocalize.CreateText(
						CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_28,
						min,
						1
					);

					if(1 < rareNum)
					{
						textID = TextLocalize.CreateText(
							CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_37,
							min,
							1
						);
					}
				}
				else
				{
					textID = TextLocalize.CreateText(
						CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_29,
						min,
						firstItem.n
					);

					if(1 < rareNum)
					{
						textID = TextLocalize.CreateText(
							CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_38,
							min,
							firstItem.n
						);
					}
				}

				spriteSuffix = "ga_decision_5";
				l = true;
				m = true;
			
			}
			else if(0 < drawCount)
			{
				// Exactly one remaining uses texts without a count; larger values pass drawCount
				// into the text.
				if(drawCount == 1)
				{
					textID = TextLocalize.CreateText(
						CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_36,
						min
					);

					if(1 < rareNum)
					{
						textID = TextLocalize.CreateText(
							CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_39,
							min
						);
					}
				}
				else
				{
					textID = TextLocalize.CreateText(
						CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_27,
						drawCount,
						min
					);

					if(1 < rareNum)
					{
						textID = TextLocalize.CreateText(
							CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_40,
							drawCount,
							min
						);
					}
				}

				spriteSuffix = "ga_decision";
				l = true;
			}

			// Both labels get the same text, so the effect layer shows the same message as the
			// base.
			Message.text = EffectMessage.text = textID;
			BaseImage.sprite = SpriteLoader.loadSprite(spriteSuffix);
			BaseImage.gameObject.SetActive(l);
			BalloonEffect.SetActive(m);
		}
	}
}
