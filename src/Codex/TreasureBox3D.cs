/*
 * Relays drop items collected into the treasure box as their ids on a lazily created subject.
 * Nothing is emitted until a subscriber has called the observable accessor, and OnDestroy
 * completes the stream. Start puts the object on the DropItem layer.
 */
using UnityEngine;
using UniRx;
using System;

namespace Codex
{
	public class TreasureBox3D : MonoBehaviour
	{
		private Subject<DropItemId> OnCollectToTreasureBoxTiming;

		public IObservable<DropItemId> OnCollectToTreasureBoxTimingAsObservable()
		{
			return OnCollectToTreasureBoxTiming ?? (OnCollectToTreasureBoxTiming = new Subject<DropItemId>());
		}

		void Start()
		{
            this.gameObject.layer = LayerMask.NameToLayer("DropItem");
		}

		public void CollectDropItem(DropItem dropItem)
		{
			if (OnCollectToTreasureBoxTiming != null)
			{
				OnCollectToTreasureBoxTiming.OnNext(dropItem.dropItemId);
			}
		}

		void OnDestroy()
		{
			if (OnCollectToTreasureBoxTiming != null)
			{
	            OnCollectToTreasureBoxTiming.OnCompleted();
	            OnCollectToTreasureBoxTiming = null;
			}
		}
	}
}
