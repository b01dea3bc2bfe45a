/*
 * Static-data record for a magic stone that implements IReward for reward display. Its icon file
 * name keys both the sprite and the mask material. Its rarity maps to a treasure-box colour, and
 * its sheet name comes from one fixed Spritesheet entry.
 */
using UnityEngine;
using Codex;

namespace Datapool.Staticdata
{
	public class Magicstone : IReward {
        /// <summary>
        /// マジックストーンID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 消費魔晶マジカの数
        /// </summary>
        public int effect_point { get; set; }

        /// <summary>
        /// 効果対象(4885系：パーティー対象、など)
        /// </summary>
        public int effect_type { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string explain { get; set; }

        /// <summary>
        /// 説明_英語
        /// </summary>
        public string explain_eng { get; set; }

        /// <summary>
        /// ファイル名称
        /// </summary>
        public string icon { get; set; }

        /// <summary>
        /// 交換制フラグ
        /// </summary>
        public int is_exchange { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 名称_英語
        /// </summary>
        public string name_eng { get; set; }

        /// <summary>
        /// レア度
        /// </summary>
        public int rarity { get; set; }

        /// <summary>
        /// 効果種別(1000番台：がんばる系、2000番台：まもる系、3000番台：つなぐ系、4000番台：ねがう系)
        /// </summary>
        public int type { get; set; }


        public Magicstone() {
        }

        public int ItemId() {
            return ID;
        }
        public string Tpsheet() {
            // The Spritesheet id is fixed, so every magic stone shares one sheet.
            return DatapoolFinderEx.findById<Spritesheet, int>(DATAPOOL.ROOT.Spritesheet, 9).tpsheet;
        }
        public Sprite Sprite() {
            // Sprite and Material both load by icon, so changing that column value changes both.
            return SpriteLoader.loadSprite(icon);
        }
        public Material Material() {
            return SpriteLoader.MaskMat(icon);
        }
        public string Name() {
            return name;
        }
        public Sprite TreasureBox(bool isLarge, bool isStageDrop = false) {
            // 1 is black, 2 silver and 3 gold; any other value, including 0 or anything above 3,
            // gives rainbow. This scale sits one step lower than tickets and orbs, where black
            // covers both 1 and 2.
            switch(rarity) {
                case 1: return TREASURE_DEFINE.Black(isLarge, isStageDrop);
                case 2: return TREASURE_DEFINE.Silver(isLarge, isStageDrop);
                case 3: return TREASURE_DEFINE.Gold(isLarge, isStageDrop);
                default: return TREASURE_DEFINE.Rainbow(isLarge, isStageDrop);
            }
        }

     }
 }
