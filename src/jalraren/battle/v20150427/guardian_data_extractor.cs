/*
 * Builds the INurtureGuardianParams stat block that PlayerGuardian.instantiate reads, from the
 * datapool. Player stats are level growth plus boosts, scaled by personality percentages and then
 * raised by reincarnation bonuses. Enemy stats are plain level growth with no boosts, personality
 * or reincarnation. build_as_player wraps an id and level in a guardian_t with personal_id 1 and
 * follows the same player path, and the private constructor means instances come only from the
 * static builders.
 */
using System.Linq;
using Datapool;

namespace jalraren.battle.v20150427
{
    public class guardian_data_extractor : INurtureGuardianParams
    {
        public int[] ability_has { get; set; }
        public int[] buff_params { get; set; }
        public int level { get; set; }
        public int maxmp { get; set; }
        public int maxsp { get; set; }
        public int phyatk { get; set; }
        public int phydef { get; set; }
        public int hp { get; set; }
        public int magatk { get; set; }
        public int magdef { get; set; }
        public int luck { get; set; }

        public int data_id { get; set; }

        public string unique_id { get; set; }

        #region nameplate -?
        public string nameplate { get; set; }
        #endregion

        guardian_data_extractor()
        {
        }

       /// <summary>
       /// The guardian_t made here has only id, level and personal_id set, so boosts, reincarnation
       /// and name take that type's defaults.
       /// </summary>
       public static guardian_data_extractor build_as_player( int gdata_id, int level )
        {
            var dummy_assets= new guardian_t
              { guardian_id= gdata_id,
                  level= level,
                    personal_id= 1, };
            return guardian_data_extractor.build_from_DP_guardian_t(dummy_assets);
        }
        /// <summary></summary>
        /// <param name="srcdata"></param>
        public static guardian_data_extractor build_from_DP_guardian_t(guardian_t srcdata)
        {
            var rv= new guardian_data_extractor();
            rv.import_from_player_guardian_t(srcdata);
            return rv;
        }
        void import_from_player_guardian_t(guardian_t srcdata)
        {
            var sd = DatapoolFinder.findbyID(DATAPOOL.ROOT.Player_guardian, srcdata.guardian_id);
            // Distinct drops duplicate ability ids returned for this level.
            this.ability_has = sd.all_ability(srcdata.level).Distinct().ToArray();
            this.buff_params = new int[]{ }; // 空

            this.level = srcdata.level;
            this.maxmp = sd.maxmp;
            this.maxsp = sd.maxsp;
            this.phyatk = growth.lv_phyatk(sd, srcdata.level) + srcdata.boost_atk;
            this.phydef = growth.lv_phydef(sd, srcdata.level) + srcdata.boost_def;
            this.hp = growth.lv_hp(sd, srcdata.level) + srcdata.boost_hp;
            this.magatk = growth.lv_magatk(sd, srcdata.level) + srcdata.boost_int;
            this.magdef = growth.lv_magdef(sd, srcdata.level) + srcdata.boost_mgr;
            this.luck = growth.lv_luck(sd, srcdata.level) + srcdata.boost_luck;
            this.data_id = srcdata.guardian_id;
            this.unique_id = srcdata.unique_id;
            // Division by 100 happens before the multiplications and uses the unboosted growth
            // value, so a base under 100 gives 0. Example: lv_phyatk 250, reincarnation_bonus 3
            // and reincarnation 2 give 2 × 3 × 2 = 12.
            var reincarnation_bonus = growth.lv_phyatk(sd,
                srcdata.level) / 100 * sd.reincarnation_bonus * srcdata.reincarnation;
            var reincarnation_bonus_def = growth.lv_phydef(sd,
                        srcdata.level) / 100 * sd.reincarnation_bonus * srcdata.reincarnation;
            var reincarnation_bonus_hp = growth.lv_hp(sd,
                srcdata.level) / 100 * sd.reincarnation_bonus * srcdata.reincarnation;
            var reincarnation_bonus_magatk = growth.lv_magatk(sd,
                srcdata.level) / 100 * sd.reincarnation_bonus * srcdata.reincarnation;
            var reincarnation_bonus_luk = growth.lv_luck(sd,
                srcdata.level) /100*sd.reincarnation_bonus * srcdata.reincarnation;
            // The luck bonus applied is a flat 5 per reincarnation.
            var reincarnation_bonus_luk_up = 5 * srcdata.reincarnation;
            // Personality data is looked up with personal_id converted to a string key.
            var personalitybonus = DATAPOOL.ROOT.Personalitybonus[srcdata.personal_id + ""];

            // Personality values are percentages applied to growth plus boost, truncating: phyatk
            // 205 at 110 gives 225.
            this.phyatk = this.phyatk * personalitybonus.at / 100;
            this.phydef = this.phydef * personalitybonus.df / 100;
            this.magatk = this.magatk * personalitybonus.mat / 100;
            this.magdef = this.magdef * personalitybonus.mdf / 100;
            this.hp = this.hp * personalitybonus.hp / 100;
            // Only an exact 0 after scaling is raised to 1.
            if (this.hp == 0) this.hp = 1;
            this.luck = this.luck * personalitybonus.luck / 100;
            // bonus
            this.phyatk += reincarnation_bonus;
            this.phydef += reincarnation_bonus_def;
            this.hp += reincarnation_bonus_hp;
            this.magatk += reincarnation_bonus_magatk;
            this.magdef += reincarnation_bonus_luk;
            this.luck += reincarnation_bonus_luk_up;

            this.nameplate = srcdata.name;
            // Only an exactly empty custom name falls back to the static-data name.
            if (this.nameplate == string.Empty)
            {
                this.nameplate = sd.name;
            }

        }



        public static guardian_data_extractor build_as_enemy( int gdata_id, int level )
        {
            var rv = new guardian_data_extractor();
            rv.build_enemy( gdata_id, level );
            return rv;
        }
        /// <summary>
        /// Sets only ability list, level, the five combat stats and data_id; maxmp, maxsp, luck,
        /// unique_id and nameplate keep their defaults.
        /// </summary>
        void build_enemy( int guardian_id, int g_level )
        {

            var sd = DatapoolFinder.findbyID(DATAPOOL.ROOT.Enemy_guardian, guardian_id);
            this.ability_has = sd.ability;
            this.buff_params = new int[] { }; // 空

            this.level = g_level;
            this.phyatk = growth.lv_phyatk( sd, g_level);
            this.phydef =growth.lv_phydef( sd, g_level);
            this.hp = growth.lv_hp( sd, g_level);
            this.magatk = growth.lv_magatk( sd, g_level);
            this.magdef = growth.lv_magdef( sd, g_level);
            this.data_id = guardian_id;
        }
    }
}
