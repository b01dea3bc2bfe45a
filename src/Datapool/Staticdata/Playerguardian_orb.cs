/*
 * Static-data record for a guardian orb, exposed through IReward. Sheet name, sprite and material
 * derive from the orb's own ID or its thumbnail() name. The treasure box depends on the rarity of
 * the guardian record that SdPlayerGuardian returns, not on any field of the orb.
 */
using UnityEngine;
using Codex;
using Datapool.Staticdata;

namespace Datapool.Staticdata
{
	public class Playerguardian_orb : IReward {

        /// <summary>
        /// ガーディアンオーブID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// ガーディアンID
        /// </summary>
        public int guardian_id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 名称_英語
        /// </summary>
        public string name_eng { get; set; }


        public Playerguardian_orb() {
        }

        public int ItemId() {
            return ID;
        }
        public string Tpsheet() {
            // Asks the batch loader for sheet names for a one-element ID array with the Orb
            // thumbnail type, and takes the first name, or null if none come back.
            return System.Linq.Enumerable.FirstOrDefault (ThumbnailSpriteBatchLoader.GetGuardianThumnailSpriteSheetName (new int[] { ID }, GuardianThumnailType.Orb));
        }
        public Sprite Sprite() {
            return SpriteLoader.loadSprite(this.thumbnail());
        }
        public Material Material() {
            return SpriteLoader.MaskMat(this.thumbnail());
        }
        public string Name() {
            return name;
        }
        public Sprite TreasureBox(bool isLarge, bool isStageDrop = false) {
            int rarity = this.SdPlayerGuardian().rarity;
            // A guardian of rarity 3 shows silver, 1 and 2 share black, and 5 or more gives
            // rainbow.
            switch (rarity) {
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
