/*
 * Static-data record for a gear item that also serves as its reward view. Unlike the other reward
 * records, it carries a mutable nullable rarity, set by CodexRewardData after lookup, which drives
 * the treasure-box choice. Its thumbnail comes from GearExtentions, and its mask material is keyed
 * by series.
 */
using UnityEngine;
using Codex;

namespace Datapool.Staticdata
{
    /// <summary>
    /// ギア_メイン
    /// </summary>
    public class Gear_main : IReward 
    {
        /// <summary>
        /// ギアID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 装着部位
        /// </summary>
        public int body_region { get; set; }

        /// <summary>
        /// 追加効果率
        /// </summary>
        public int e_rate { get; set; }

        /// <summary>
        /// 追加効果量
        /// </summary>
        public int e_value { get; set; }

        /// <summary>
        /// メイン効果量
        /// </summary>
        public int main_proc { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 名称_英語
        /// </summary>
        public string name_eng { get; set; }

        /// <summary>
        /// 初期レア度率
        /// </summary>
        public int[] rare_rate { get; set; }

        /// <summary>
        /// 系列ID（ギア「改」で1、ギア「超」で2、ギア「帝」で3、ギア「龍」で4）
        /// </summary>
        public int series { get; set; }

        /// <summary>
        /// レア度別交換EXチケット消費ポイント
        /// </summary>
        public int[] stone_exc_pt { get; set; }

        /// <summary>
        /// レア度別の最大付与スロット数率
        /// </summary>
        public int[] use_slot_rate { get; set; }


        public int ItemId() {
            return ID;
        }
        public string Tpsheet() {
            // Always reads the tpsheet of one fixed Spritesheet entry, whatever the gear.
            return DatapoolFinderEx.findById<Spritesheet, int>(DATAPOOL.ROOT.Spritesheet, 23).tpsheet;
        }
        public Sprite Sprite() {
            return Codex.GearExtentions.thumbnail(this);
        }

        public Material Material() {
            // Builds the mask name from series, so series 2 gives "item_gear_2"; a null material
            // falls back to the dummy mask.
            var mat = SpriteLoader.MaskMat("item_gear_" + series);
            if(mat == null)
            {
                mat = SpriteLoader.MaskMat("item_gear_dummy");
            }
            return mat;
        }

        public string Name() {
            return name;
        }
        public Sprite TreasureBox(bool isLarge, bool isStageDrop = false) {
            // No rarity yields gold, the same box CodexRewardData produces when it is built
            // without one.
            if (rarity == null) return TREASURE_DEFINE.Gold(isLarge, isStageDrop);
            switch (rarity)
            {
                case 1: return TREASURE_DEFINE.Silver(isLarge, isStageDrop);
                case 2: return TREASURE_DEFINE.Gold(isLarge, isStageDrop);
                case 3: return TREASURE_DEFINE.Rainbow(isLarge, isStageDrop);
                // Any rarity outside 1 to 3 logs a warning and shows black.
                default:
                    CodexUtil.WLog("gear rarity is :" + rarity);
                    return TREASURE_DEFINE.Black(isLarge, isStageDrop);
            }
        }
        /// <summary>
        /// Not one of the table columns above. CodexRewardData fills it after lookup, and null is a
        /// handled state.
        /// </summary>
        public int? rarity;
    }
}
