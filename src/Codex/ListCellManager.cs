/*
 * Holds static maps from guardians and gear to int arrays for sale checks; GuardianListCommon
 * clears the guardian map whenever it builds.
 */
using UnityEngine;
using UniRx;

namespace Codex
{
    public class ListCellManager  {

        public static ReactiveDictionary<PlayerGuardianInfo, int[]> guardianSaleChecked = new ReactiveDictionary<PlayerGuardianInfo, int[]>();
        public static ReactiveDictionary<GearInfo, int[]> gearSaleChecked = new ReactiveDictionary<GearInfo, int[]>();
    }
}
