/*
 * Builds one ability cell for each entry of the guardian's newAbility array, skipping index 0, and
 * fills each cell with the ability record from the data pool, the level at which it is learned and
 * its new flag. Passive and special abilities still get a cell, but it is hidden. Every created
 * cell is kept in the abilitys list.
 */
using UnityEngine;
using Unity.Linq;
using CodexDatapool;
using System.Collections.Generic;

namespace Codex
{
    /// <summary>
    /// GuardianAbilityScreenSub / GuardianBaseAbilityScreenSub の共通クラス
    /// </summary>
    public class DetailAbilityView : Object2D
    {
        [SerializeField]
        private GameObject layoutContants;
        [SerializeField]
        private GameObject resAbilityCell;

        private List<DetailAbilityCell> abilitys = new List<DetailAbilityCell>();

        public DetailAbilityView()
        {
        }

        public void SetData(PlayerGuardianInfo data, bool[] isNew)
        {
            // newAbility is read from index 1, so isNew must be at least as long as newAbility,
            // and the learn level is looked up by the same array index rather than by ability id.
            var abilityIdIndexes = data.newAbility;

            // ability id is 1 start
            for (var index = 1; index < abilityIdIndexes.Length; index++)
            {
                DetailAbilityCell cell = layoutContants.Add(resAbilityCell).GetComponent<DetailAbilityCell>();

                var abilityId = abilityIdIndexes[index];
                var ability = DATAPOOL.ROOT.Ability.findById(abilityId);
                cell.SetData(ability, data.LearnAbilityLevel(index), isNew[index]);

                // A hidden cell is still added to abilitys, so the list count matches the number
                // of entries read, not the number shown.
                if (ability.is_passive == 1 || ability.is_special == 1)
                {
                    cell.gameObject.SetActive(false);
                }
                abilitys.Add(cell);
            }
        }
    }
}
