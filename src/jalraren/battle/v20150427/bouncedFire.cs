/*
 * Restores a stored bullet state. When a delayed timeline is attached, it appends that timeline
 * renumbered between two action-id advances, so it forms its own action.
 */
using System.Linq;
using System.Collections.Generic;

namespace jalraren.battle.v20150427
{
	
	// 押し出し魔法弾
	internal class bouncedFire : IAngryCheckTrigger, IBulletTask {
		public CDXTLbuilder.wJALRARENTimeLine delayed_fire_TL;
		public bulletshell src;
		//////////
		// IBulletTask Members
		//////////
		public void Invoke(ref bulletshell data, List<IBulletTask> tasks
			, CDXTLbuilder __timeline
		) {
			data = src;
			if(delayed_fire_TL != null) {
				__timeline.next_action_id(false);
				delayed_fire_TL.renumbering().Append();
				__timeline.next_action_id(false);
			}
		}
	}
}
