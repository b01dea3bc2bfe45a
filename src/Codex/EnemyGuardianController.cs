/*
 * Adds enemy-only behaviour to the guardian controller: boss handling on death, a blob shadow
 * projector that follows visibility, and two-stage parts destruction. PreparePartsDestruction must
 * run before OccurPartsDestruction, because it fills two fixed slots with the parts to hide and
 * the break parts to show. Each OccurPartsDestruction call uses up the first filled slot of each
 * array.
 */
using UnityEngine;
using System;
using UniRx;

namespace Codex
{
	public class EnemyGuardianController : GuardianController
	{
		public bool IsBoss = false;

		// 破壊可能パーツ関連設定
		private GameObject[] invisiblePartsWhenPartsDestruction = new GameObject[2];
		private GameObject[] destructionPartsObj = new GameObject[2];

		public override void SetGuardianDeadOrAlive (GuardianDeadOrAliveState state)
		{
			base.SetGuardianDeadOrAlive (state);

			if (state == GuardianDeadOrAliveState.Dead) {
				// A dead non-boss is deactivated, while a dead boss keeps its object active.
				gameObject.SetActive (IsBoss);	
			}	
		}

		public GameObject BlobShadowProjector{ get; set; }

		public override void SetVisibility (bool isVisible)
		{
			base.SetVisibility (isVisible);

            if (BlobShadowProjector != null)
            {
				Projector p = BlobShadowProjector.GetComponent<Projector> ();
				p.enabled = isVisible;
            }
		}

        public void PreparePartsDestruction() {
			// Expects direct children named hide_parts1 and hide_parts2.
			invisiblePartsWhenPartsDestruction[0] = this.gameObject.transform.FindChild("hide_parts1").gameObject;
            invisiblePartsWhenPartsDestruction[1] = this.gameObject.transform.FindChild("hide_parts2").gameObject;

            // Only direct children are scanned, and if several names match the same suffix, the
            // last one wins.
            for (int i = 0; i < this.gameObject.transform.childCount; i++) {
				Transform child = this.gameObject.transform.GetChild(i);
				if (child.name.Contains("_breakparts1")) {
					destructionPartsObj[0] = child.gameObject;
				}
				else if (child.name.Contains("_breakparts2")) {
					destructionPartsObj[1] = child.gameObject;
				}
			}
        }
		
		public void OccurPartsDestruction() {

            for (int i = 0;i < invisiblePartsWhenPartsDestruction.Length; i++) {
				GameObject invisibleParts = invisiblePartsWhenPartsDestruction[i];

	            if (invisibleParts != null)
	            {
					invisibleParts.SetActive(false);
					invisiblePartsWhenPartsDestruction[i] = null;
					// The break lets each call hide only one part, so two calls use up both slots.
					break;
				}
			}

			for (int i = 0;i < destructionPartsObj.Length; i++) {
				GameObject partsObj = destructionPartsObj[i];

	            if (partsObj != null)
	            {
					partsObj.SetActive(true);
					// The break part deactivates itself again once its animation ends.
					BattleStageUtils.SetAnimationEndObserver(partsObj.GetComponent<Animator>(),() => {
						partsObj.SetActive(false);
					});

					destructionPartsObj[i] = null;
					break;
				}
			}
		}
	}
}
