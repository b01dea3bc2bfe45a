/*
 * Extension methods on the user record that work out capacity limits: the rank table's guardian
 * maximum plus the user's extra, and gear as 50 plus the extra.
 */
using UnityEngine;

namespace Codex
{
    public static class DatapoolExt
    {
        //ランクからサポートガーディアンMAX数を取得する
        public static int GetMaxGuardianNum(this Datapool.Staticdata.userdata_t self)
        {
            var playerrank = DATAPOOL.ROOT.Playerrank.findById(self.rank);
            return playerrank.gd_max + self.ext_guardian;
        }
        public static int GetMaxGearNum(this Datapool.Staticdata.userdata_t self)
		{			
			return 50 + self.ext_gear;
		}
    }
}
