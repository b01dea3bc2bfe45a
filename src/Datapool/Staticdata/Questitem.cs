/*
 * Static-data record for a quest item exposed through IReward, with sprite and material loaded by
 * icon.
 */
using UnityEngine;
using Codex;

namespace Datapool.Staticdata
{
	public class Questitem : IReward {

        /// <summary>
        /// クエストアイテムID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// ファイル名称
        /// </summary>
        public string icon { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 名称_英語
        /// </summary>
        public string name_eng { get; set; }


        public Questitem() {
        }

		public int ItemId() {
			return ID;
		}
        public string Tpsheet() {
            // A fixed sheet name for all quest items.
            return "QuestItem";
        }
		public Sprite Sprite() {
			return SpriteLoader.loadSprite(icon);
		}
        public Material Material() {
            return SpriteLoader.MaskMat(icon);
        }
		public string Name() {
			return name;
		}
		public Sprite TreasureBox(bool isLarge, bool isStageDrop = false) {
            // Quest items ignore isLarge and have no rarity, so the only choice is between the
            // stage-drop bag and the regular bag sprite.
            if(isStageDrop) {
                return SpriteLoader.loadSprite("battle_drop_hukuro");
            } else {
                return SpriteLoader.loadSprite("t_hukuro");
            }
		}
    }
}
