/*
 * Builds the post-battle experience view for one guardian from a battle-result entry. The
 * constructor computes every value once from the before-battle total experience and level. It
 * derives progress inside the current level, experience still needed for the next level, overflow
 * beyond the cap, and the sequence of bar-fill fractions for the animation. The after level is
 * only copied from the result.
 */
using System;
using Datapool.Staticdata;
using UnityEngine;

namespace Codex
{
	[System.Serializable]
    public class ResultPlayerGuardianData
	{
		public Player_guardian sdata;
		public string name;
		public int level;
		public int afterlevel;
		public int maxLevel;
        public float exp; //現在経験値
        public float current_exp; //現在経験値
		public float nextlevel_exp; //次のレベルまでの必要経験値
		public float getExp; // 入手経験値
		public float extraExp; //超過経験値
		public float extraExpMax;
		public string tpsheet;
		public Datapool.Staticdata.CodexRewardData[] rewardItems;
		public float[] levelupPer;

		public ResultPlayerGuardianData(battleresult_guardian_get_exp_t guardianexp)
		{
			this.sdata =  DATAPOOL.ROOT.Player_guardian.findById(guardianexp.data_id);
			this.name = !string.IsNullOrEmpty(guardianexp.nameplate) ? guardianexp.nameplate : sdata.name;
			this.current_exp = guardianexp.exp_before;
			this.level = guardianexp.level_before;
			this.maxLevel = this.sdata.levelcap;
			// isLevelMax reads level and maxLevel, so both must be assigned before this line. At
			// the cap nothing more is needed; otherwise this is the total for level+1 minus the
			// current total.
			this.nextlevel_exp = this.isLevelMax ? 0 : this.sdata.ToExp(this.level + 1) - this.current_exp;
            // Progress inside the current level: a level starting at 400 total, with 450 current,
            // gives 50.
            this.exp = this.current_exp - this.sdata.ToExp(this.level);
            // Negative until the before-battle total reaches the cap threshold; isExtraBonus tests
            // only this sign.
            this.extraExp = guardianexp.exp_before - this.sdata.ToExp(this.maxLevel);
			this.extraExpMax = DATAPOOL.ROOT.Expbonus.findByLevelcap(this.maxLevel).extraexp_limit;
			this.getExp = guardianexp.getexp;
			this.tpsheet = sdata.TpsheetIcon();
			// Bar fractions start from the before-battle total and spread the gained amount across
			// levels.
			this.levelupPer = sdata.levelupPercent(current_exp, this.getExp);
			this.rewardItems = guardianexp.xexp_bonus.RewardItemList();
			this.afterlevel = guardianexp.level_after;
		}

		public Sprite thumbnail()
		{
			return this.sdata.thumbnail();
		}

        //ガーディアンレベルが最大か？
        public bool isLevelMax { get { return this.level == this.maxLevel; } }
        //超過経験値が溜まっているか？
        public bool isExtraBonus { get {return this.extraExp >= 0 ;} }


		public override string ToString()
		{
			return string.Format("[ResultPlayerGuardianData: sdata={0}, name={1}, level={2}, maxLevel={3}, exp={4}, current_exp={5}, nextlevel_exp={6}, getExp={7}, tpsheet={8}, isLevelMax={9}, levelupPer={10}]", sdata, name, level, maxLevel, exp, current_exp, nextlevel_exp, getExp, tpsheet, isLevelMax, levelupPer);
		}

	}
}
