/*
 * Fills three text boxes for a gacha title's rates. The first lists the chance for each rarity
 * from 5 down to 1. The second lists every item with its rarity, and the third lists each item's
 * rate. One StringBuilder is reused and emptied between the boxes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using Datapool.Staticdata;
using CONSTPARAM;

namespace Codex{
    public class GachaRarityBox : Object2D {
        //画像テキスト
        [SerializeField] Text rarityBoxText;
        [SerializeField] Text charaBoxText;
        [SerializeField] Text charaPerBoxText;

        public GachaRarityBox(){
        }

        public void CreateGachaText(Gacha_title_info_v2 titleInfo){
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_18));
            //レアリティまとめ
            for(int i = 5; i >= 1; --i)
            {
                // A rarity with no entry in rares is still shown, with a rate of 0.
                var rare = titleInfo.rares.FirstOrDefault(a => a.rarity == i);
                double percent = 0;
                if (rare != null)
                {
                    percent = rare.percent;
                }
                sb.AppendLine(TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_19, i, percent));
            }
            sb.AppendLine(" ");
            rarityBoxText.text = sb.ToString();
            // Setting Length to 0 empties the builder so it can be reused for the next box.
            sb.Length = 0;

            //エントリーリスト全種
            foreach (var item in titleInfo.items.OrderByDescending(a => a.rarity)){
                var rewardData = new CodexRewardData(item.item_id, item.item_type, 1);
                var text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_21, item.rarity, rewardData.Name());
                // ○星　○○○
                sb.AppendLine(text);
            }
            charaBoxText.text = sb.ToString();
            sb.Length = 0;

            // 排出確率
            foreach (var item in titleInfo.items.OrderByDescending(a => a.rarity))
            {
                var text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_22, item.percent);
                sb.AppendLine(text);
            }
            charaPerBoxText.text = sb.ToString();
        }
    }
}
