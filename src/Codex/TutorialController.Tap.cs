using System;
using PRJ;
using UniRx;

namespace Codex
{
	public partial class TutorialController
	{
		/// <summary>
		/// Waits until the player has done what the shown row asks, then emits once whether it
		/// ended by a tap on the mask. A Touch or Large row (tap outside the hole, tap anywhere)
		/// ends on such a tap; every row also ends when the screen reports the guided action
		/// through NextShow. Taps and reports from before the row do not count.
		/// </summary>
		private IObservable<bool> OnTapEvent(int control)
		{
			isTap = false;
			isNext = false;
			bool tapEnds = control == (int)GuideMaskType.Touch || control == (int)GuideMaskType.Large;
			return Observable.EveryUpdate()
				.Where(_ => isNext || (tapEnds && isTap))
				.First()
				.Select(_ =>
				{
					bool tapped = !isNext;
					isTap = false;
					isNext = false;
					return tapped;
				});
		}
	}
}
