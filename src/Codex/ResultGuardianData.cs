/*
 * Holds guardian result data. expmag is a percentage, so 150 gives ExpBonusMag 1.5. A bonus counts
 * only when expmag is above 100.
 */
using System;
using System.Linq;
using Datapool.Staticdata;
using UniRx;

namespace Codex
{
    public class ResultGuardianData
    {
        public int expmag;
        public ResultPlayerGuardianData[] guardians;

        public float ExpBonusMag()
        {
            return expmag / 100F;
        }

        public bool IsExpBonus()
        {
            return expmag > 100;
        }

        /// <summary>
        /// True if at least one guardian has a reward item.
        /// </summary>
        public bool IsExtraBonusGuardian()
        {
            return guardians.Any(g => g.rewardItems.Count() > 0);
        }

        /// <summary>
        /// True if any guardian's level differs from its level afterwards.
        /// </summary>
        public bool IsLevelupGuardian()
        {
            return guardians.Any(g => g.level != g.afterlevel);
        }
    }
}
