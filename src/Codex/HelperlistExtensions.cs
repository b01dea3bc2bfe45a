/*
 * Computes helper points: 20 for a friend, 10 otherwise, scaled by the player skill bonus when
 * present.
 */
using Codex;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Xml.Serialization;

namespace Codex {
	public static class HelperlistExtensions
    {
		
		public static int HelperPoint(this helper_list_t self)
        {
            int workPoint = 0;
		    workPoint = self.is_friend == 1 ? 20 : 10;

            if (DATAPOOL.ROOT.playerskill == null)
            {
                return workPoint;
            }

            
            // The cast truncates, e.g. bonus 1.15 on 10 gives 11.
            return (int)((float)workPoint * DATAPOOL.ROOT.playerskill.HelperPointBonus());

        }
		

	}
}
