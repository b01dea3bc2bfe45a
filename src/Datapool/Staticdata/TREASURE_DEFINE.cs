/*
 * Maps each treasure grade (black, gold, rainbow, silver) to a sprite that
 * Codex.SpriteLoader.loadSprite loads by asset name. Each method chooses among three names: the
 * battle drop sprite, the large stage ball or the small ball.
 */
using UnityEngine;

namespace Datapool.Staticdata
{
    public class TREASURE_DEFINE
    {
        public TREASURE_DEFINE()
        {
        }

        public static Sprite Black(bool isLarge, bool isStageDrop = false)
        {
            // isStageDrop wins over isLarge: Gold(true) loads m_stage_ball_gold2, while Gold(true,
            // true) loads battle_drop_gold.
            if (isStageDrop)
            {
                return Codex.SpriteLoader.loadSprite("battle_drop_black");
            }
            return Codex.SpriteLoader.loadSprite(isLarge ? "m_stage_ball_black2" : "t_ball_black");
        }

        public static Sprite Gold(bool isLarge, bool isStageDrop = false)
        {
			if (isStageDrop)
            {
                return Codex.SpriteLoader.loadSprite("battle_drop_gold");
            }
			return Codex.SpriteLoader.loadSprite(isLarge ? "m_stage_ball_gold2" : "t_ball_gold");
        }

        public static Sprite Rainbow(bool isLarge, bool isStageDrop = false)
        {
			if (isStageDrop)
            {
                return Codex.SpriteLoader.loadSprite("battle_drop_rainbow");
            }
			return Codex.SpriteLoader.loadSprite(isLarge ? "m_stage_ball_rainbow2" : "t_ball_rainbow");
        }

        public static Sprite Silver(bool isLarge, bool isStageDrop = false)
        {
			if (isStageDrop)
            {
                return Codex.SpriteLoader.loadSprite("battle_drop_silver");
            }
			return Codex.SpriteLoader.loadSprite(isLarge ? "m_stage_ball_silver2" : "t_ball_silver");
        }
    }
}
