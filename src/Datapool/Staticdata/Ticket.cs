/*
 * Static-data record for a ticket exposed through IReward. Sprite and material load by icon_name,
 * the sheet name is fixed, and rarity selects the treasure-box colour. The ID returned by ItemId
 * is what CodexRewardData copies into its itemId.
 */
using System;
using UnityEngine;
using Codex;

namespace Datapool.Staticdata
{
	public class Ticket : IReward{
        /// <summary>
        /// チケットID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// ファイル名称
        /// </summary>
        public string icon_name { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 名称_英語
        /// </summary>
        public string name_eng { get; set; }

        [Obsolete("削除")]
        public int opengacha_id { get; set; }

        [Obsolete("削除")]
        public int openstage_id { get; set; }

        /// <summary>
        /// レア度
        /// </summary>
        public int rarity { get; set; }


        public Ticket() {
        }

        public int ItemId() {
            return ID;
        }
        public string Tpsheet() {
            return "Ticket";
        }
        public Sprite Sprite() {
            return SpriteLoader.loadSprite(icon_name);
        }
        public Material Material() {
            return SpriteLoader.MaskMat(icon_name);
        }
        public string Name() {
            return name;
        }
        public Sprite TreasureBox(bool isLarge, bool isStageDrop = false) {
            // Uses the same scale as guardian orbs: 1 and 2 give black, 3 silver, 4 gold, and any
            // other value, including 0, rainbow. A ticket of rarity 4 therefore shows gold, while
            // a magic stone of rarity 4 shows rainbow.
            switch(rarity) {
                case 1:
                case 2:
                return TREASURE_DEFINE.Black(isLarge, isStageDrop);
                case 3: return TREASURE_DEFINE.Silver(isLarge, isStageDrop);
                case 4: return TREASURE_DEFINE.Gold(isLarge, isStageDrop);
                default: return TREASURE_DEFINE.Rainbow(isLarge, isStageDrop);
            }
        }
    }
}
