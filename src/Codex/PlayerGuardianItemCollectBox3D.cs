/*
 * Relays drop items collected at the player guardian as their ids on a lazily created subject.
 * Subscribers must call the observable accessor first, since CollectDropItem discards ids until
 * the subject exists. OnDestroy completes the stream, and Start puts the object on the DropItem
 * layer.
 */
using UnityEngine;
using UniRx;
using System;

namespace Codex
{
	public class PlayerGuardianItemCollectBox3D : MonoBehaviour
	{
		private Subject<DropItemId> OnCollectToPlayerGuardianTiming;

		public IObservable<DropItemId> OnCollectToPlayerGuardianTimingAsObservable()
		{
			return OnCollectToPlayerGuardianTiming ?? (OnCollectToPlayerGuardianTiming = new Subject<DropItemId>());
		}

		public void CollectDropItem(DropItem dropItem)
		{
			if (OnCollectToPlayerGuardianTiming != null)
			{
				OnCollectToPlayerGuardianTiming.OnNext(dropItem.dropItemId);
			}
		}

		void OnDestroy()
		{
			if (OnCollectToPlayerGuardianTiming != null)
			{
	            OnCollectToPlayerGuardianTiming.OnCompleted();
	            OnCollectToPlayerGuardianTiming = null;
			}
		}

		void Start()
		{
            this.gameObject.layer = LayerMask.NameToLayer("DropItem");
		}
	}
}
