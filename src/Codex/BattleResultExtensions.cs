using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;

namespace Codex
{
    /// <summary>
    /// Views of the battle-finish reply (battleresult_t) that the result screen's layers read.
    /// </summary>
    public static class BattleResultExtensions
    {
        /// <summary>
        /// Every reward of the battle, in the order the reward layer shows them: drops, the clear
        /// reward, then the bonuses (first clear, speed clear, no continue, host). Entries the
        /// static data does not know are left out.
        /// </summary>
        public static List<BattleRewardData> RewardItemList(this battleresult_t self)
        {
            var list = new List<BattleRewardData>();
            list.AddRange(Rewards(self.dropped, BattleRewardType.DROP));
            list.AddRange(Rewards(self.reward, BattleRewardType.CLEAR));
            list.AddRange(Rewards(self.first_reward, BattleRewardType.FIRST_CLEAR));
            list.AddRange(Rewards(self.first_sp_reward, BattleRewardType.FIRST_SPEED_CLEAR));
            list.AddRange(Rewards(self.sp_reward, BattleRewardType.SPEED_CLEAR));
            list.AddRange(Rewards(self.nc_reward, BattleRewardType.NO_CONTINE));
            if (self.hst_reward != null)
            {
                list.AddRange(self.hst_reward
                    .Select(item => new BattleRewardData(item, BattleRewardType.HOST, item.nameplate))
                    .Where(Found));
            }
            return list;
        }

        /// <summary>Rewards given as plain items (e.g. a guardian's extra-exp bonus); null gives none.</summary>
        public static BattleRewardData[] RewardItemList(this battleresult_item_t[] self)
        {
            return Rewards(self, BattleRewardType.DROP).ToArray();
        }

        /// <summary>
        /// The luck rewards of every player, each carrying its player's nameplate and the index of
        /// its luck entry (which is also the player's index in the result guardians).
        /// </summary>
        public static BattleRewardData[] LuckRewardArray(this battleresult_t self)
        {
            if (self.luck_reward == null)
                return new BattleRewardData[0];
            return self.luck_reward
                .SelectMany((luck, index) => (luck.luck_reward ?? new battleresult_item_t[0])
                    .Select(item => new BattleRewardData(item, BattleRewardType.DROP, luck.nameplate, index)))
                .Where(Found)
                .ToArray();
        }

        /// <summary>True when some player won at least one luck reward.</summary>
        public static bool IsGetLuckBonus(this battleresult_t self)
        {
            return self.LuckRewardArray().Length > 0;
        }

        public static ResultGuardianData ResultGuardian(this battleresult_t self)
        {
            return new ResultGuardianData
            {
                expmag = self.gdexp_mag,
                guardians = (self.guardian_get_exp ?? new battleresult_guardian_get_exp_t[0])
                    .Select(g => new ResultPlayerGuardianData(g))
                    .ToArray(),
            };
        }

        public static ResultPlayerChanges PlayerChanges(this battleresult_t self)
        {
            return new ResultPlayerChanges(self);
        }

        public static FriendPageData ToFriendPageData(this battleresult_t self)
        {
            if (self.partners == null)
                self.partners = new battleresult_partners_t[0];
            return new FriendPageData(self);
        }

        /// <summary>The extra-exp row for a guardian level cap.</summary>
        public static Expbonus findByLevelcap(this Dictionary<string, Expbonus> self, int levelcap)
        {
            var row = self == null ? null : self.Values.FirstOrDefault(e => e.levelcap == levelcap);
            if (row == null)
                CodexUtil.WLog("Expbonus has no row for levelcap " + levelcap);
            return row;
        }

        static IEnumerable<BattleRewardData> Rewards(battleresult_item_t[] items, BattleRewardType type)
        {
            if (items == null)
                return Enumerable.Empty<BattleRewardData>();
            return items.Select(item => new BattleRewardData(item, type)).Where(Found);
        }

        static bool Found(BattleRewardData reward)
        {
            return reward.rewardData != null;
        }
    }
}
