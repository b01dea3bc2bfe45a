using Datapool.Staticdata;

namespace Codex
{
    /// <summary>
    /// A reward shown on the battle result screen: the reward itself plus why it was earned, the
    /// nameplate of the player it belongs to (host and luck rewards) and, for luck rewards, the
    /// index of that player's entry in battleresult_t.luck_reward.
    /// </summary>
    [System.Serializable]
    public class BattleRewardData : CodexRewardData
    {
        public BattleRewardType battleRewardType;
        public string nameplate;
        public int user_index;

        public BattleRewardData(battleresult_item_t item, BattleRewardType battleRewardType, string nameplate = "", int user_index = 0)
            : base(item.item_id, item.item_t, item.item_num, item.as_gear != null ? item.as_gear.rare : (int?)null)
        {
            this.battleRewardType = battleRewardType;
            this.nameplate = nameplate ?? string.Empty;
            this.user_index = user_index;
        }

        public override string ToString()
        {
            return string.Format("[BattleRewardData: {0}, battleRewardType={1}, nameplate={2}, user_index={3}]",
                base.ToString(), battleRewardType, nameplate, user_index);
        }
    }
}
