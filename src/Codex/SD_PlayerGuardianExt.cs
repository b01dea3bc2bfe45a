/*
 * Extension methods on guardian static data. They load rarity and element sprites and convert
 * between total experience and level through the shared growth table, indexed by the guardian's
 * growth type. They also list learned, passive and newly learned abilities, and compute the
 * experience-bar fractions for a level-up animation. Every experience lookup reads the growth row
 * whose id is the level, so the result screen depends on those rows existing for the levels
 * involved.
 */
using Datapool.Staticdata;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Codex;
using UnityEngine.UI;

namespace Codex
{
    public static class SD_PlayerGuardianExt
    {
        //レアリティスプライトを
        public static Sprite raritySprite(this Player_guardian self)
        {
            return SpriteLoader.loadSprite("g_thumbnail_rare" + self.rarity);
        }
        //属性スプライトを
        public static Sprite elementSprite(this Player_guardian self)
        {
            var sprite = SpriteLoader.loadSprite("battle_attribute" + self.element);
            if (sprite == null)
            {
                CodexUtil.ELog(string.Format("elementSprite not found : {0}", "battle_attribute" + self.element));
            }
            return sprite;
        }

        //経験値からレベルを取得する
        public static int ToLevel(this Player_guardian self, int currentExp)
        {
			int growthType =self.GrowthType();
            //現在の経験値以下で到達できる最後のレベルを探す
            Player_guardian_growth last = DATAPOOL.ROOT.Player_guardian_growth.Values.LastOrDefault(value => value.exp[growthType] <= currentExp);
            return last != null ? last.ID : 1;
        }
        public static int GrowthType(this Player_guardian self) { return self.growth; }

        //特殊攻撃
        public static Ability SPAbility(this Player_guardian self)
        {
            var sp_ability = DATAPOOL.ROOT.Ability.findById(self.special_skill);
            if (sp_ability == null)
            {
                CodexUtil.EdefLog("必殺技アビリティが見つかりません ");
            }
            return sp_ability;
        }

        public static Ability[] AbilityList(this Player_guardian self, int level)
        {
            // Learn levels are counted, not matched by position, which assumes ability_learn_lv is
            // ascending. Learn levels {1,5,10} at level 7 give 2, so the first two abilities.
            int learnCount = self.ability_learn_lv.Count(lv => lv <= level);
            // Ids with no ability record are dropped, so the array can be shorter than the count.
            var abis = self.ability.Take(learnCount).Select(id => DATAPOOL.ROOT.Ability.findById(id)).Where(abi => abi != null);
            return abis.ToArray();
        }

		//パッシブスキル一覧
		public static Ability[] PassiveAbilityList(this Player_guardian self)
        {
            var abis = self.passive.Select(id => DATAPOOL.ROOT.Ability.findById(id)).Where(abi => abi != null);
            return abis.ToArray();
        }

        public static Ability[] AllAbilityList(this Player_guardian self, int level)
        {
			var abiList = AbilityList(self, level).ToList();
			// Active abilities come first, then the passives.
			abiList.AddRange(PassiveAbilityList(self));
			return abiList.ToArray();
        }
        public static int ToExp(this Player_guardian self, int level)
        {
			Player_guardian_growth guardian_growth = DATAPOOL.ROOT.Player_guardian_growth.findById(level);
            return guardian_growth.exp[self.GrowthType()];
        }

        public static int ToExpSub(this Player_guardian self, int level)
        {
            Player_guardian_growth now = DATAPOOL.ROOT.Player_guardian_growth.findById(level);
            // At or above the cap there is no next level, so 0 is returned before the level+1 row
            // is read. Growth values 400 and 600 would otherwise give 200.
            if (level >= self.levelcap) { return 0; }
            Player_guardian_growth next = DATAPOOL.ROOT.Player_guardian_growth.findById(level + 1);
            return next.exp[self.growth] - now.exp[self.growth];
        }

        //レベルアップ時のExpバーのパーセンテージを取得する
        public static float[] levelupPercent(this Player_guardian self, float currentExp, float addExp)
        {
            // The level derived from the total is clamped to the cap; at the cap the bar is simply
            // reported as full.
            int currentLv = Math.Min(self.ToLevel((int)currentExp), self.levelcap);
            if (currentLv >= self.levelcap) { return new float[] { 1 }; }
            float current = currentExp - self.ToExp(currentLv);
            float next = self.ToExp(currentLv + 1) - self.ToExp(currentLv);

            System.Collections.Generic.List<float> ret = new System.Collections.Generic.List<float>();
            // The first entry is the starting fill within the current level.
            ret.Add(current / next);

            float rest = current + addExp;
            // Each pass subtracts one level's span. A positive remainder fills that level: 1 is
            // appended, then 0 for the next empty bar, unless the cap stops the loop. Otherwise
            // the last entry is the shortfall over the span. Span 100, current 30, add 150: 0.3,
            // then rest 80 gives 1, 0, then rest -20 gives 0.2.
            do
            {
                float max = (self.ToExp(currentLv + 1) - self.ToExp(currentLv));
                rest -= max;
                if (rest > 0)
                {
                    currentLv++;
                    ret.Add(1);
                    if (currentLv >= self.levelcap) { break; }
                    ret.Add(0);
                }
                else
                {
                    ret.Add((-rest) / max);
                }
            } while (rest > 0);
            return ret.ToArray();
        }

        //--------------------------------------------------------------------
        #region 図鑑
        //図鑑IDを指定してガーディアンを
        public static Datapool.Staticdata.Player_guardian findByBookId(this Dictionary<string, Datapool.Staticdata.Player_guardian> self, int bookId)
        {
            // Linear scan returning the first guardian whose dictionary_id matches, or null when
            // none does.
            return self.Values.FirstOrDefault(g => g.dictionary_id == bookId);
        }

        //このガーディアン報酬情報を
        public static Player_guardian_book_reward[] bookReward(this Player_guardian self, int bookId)
        {
            return self.book_reward;
        }
        #endregion

        #region その他
        public static IEnumerable<Ability> GetNewAbility(this Player_guardian self, int level)
        {
            // Pairs each learn level with its index and keeps the abilities whose learn level
            // equals the given level exactly, i.e. those gained on reaching it. The query is
            // deferred and runs again each time it is enumerated.
            var abiList = self.ability_learn_lv.Indexed()
                .Where(v => v.Element == level)
                    .Select(v => v.Index)
                        .Select(index => DATAPOOL.ROOT.Ability.findById(self.ability[index]))
                            .Where(ab => ab != null);

            return abiList;
        }

		public static Player_guardian GetEvolGuardian(this Player_guardian self){
			// An evo_id of 0 means no evolution target, so the guardian itself is returned.
			if (self.evo_id == 0) {
				return self;
			}
			return DATAPOOL.ROOT.Player_guardian.findById (self.evo_id);
		}
		#endregion

        //レベルの表示作成
        public static void LevelStr(this PlayerGuardianInfo self, Text text)
        {
            text.supportRichText = true;

            // At the level cap the number is wrapped in a rich-text color tag, which is why rich
            // text is enabled first.
            if (self.Level == self.LevelCap)
            {
                text.text = string.Format("<color=#6DEF82FF>{0}</color>", self.Level);
            }
            else
            {
                text.text = self.Level.ToString();
            }
        }

    }
}
