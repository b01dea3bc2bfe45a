/*
 * Static-data record for normal items, the table CodexRewardData searches for point rewards,
 * exposed through IReward. Sprite and material both load by icon_name, and the sheet name is a
 * fixed string.
 */
using UnityEngine;
using Codex;
using Datapool.Staticdata;
using UniRx;

namespace Datapool.Staticdata
{
	public class Normalitem :  IReward{

        /// <summary>
        /// ノーマルアイテムID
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

        /// <summary>
        /// 報酬区分
        /// </summary>
        public int point_type { get; set; }


        public Normalitem() {
        }

        public int ItemId() {
            return ID;
        }
        public string Tpsheet() {
            // A fixed sheet name shared by all normal items, unlike the table lookup that gear and
            // magic stones use.
            return "NormalItem";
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
        /// <summary>
        /// Every normal item gets the gold box; only the size and stage-drop flags vary the sprite.
        /// </summary>
        public Sprite TreasureBox(bool isLarge, bool isStageDrop = false) {
            return TREASURE_DEFINE.Gold(isLarge, isStageDrop);
        }
	}
}
