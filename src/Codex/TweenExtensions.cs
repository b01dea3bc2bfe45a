using System;
using DG.Tweening;
using UniRx;

namespace Codex
{
	/// <summary>Tween completion as observables: DOTween tweens and LeanTween descriptions.</summary>
	public static class TweenExtensions
	{
		/// <summary>Emits the tween once it completes.</summary>
		public static IObservable<T> onCompleteAsObservable<T>(this T tween) where T : Tween
		{
			var subject = new AsyncSubject<T>();
			tween.OnComplete(() =>
			{
				subject.OnNext(tween);
				subject.OnCompleted();
			});
			return subject.AsObservable();
		}

		public static IObservable<Sequence> CompletedAsObservable(this Sequence sequence)
		{
			return sequence.onCompleteAsObservable();
		}

		/// <summary>Emits the description once the LeanTween tween completes (after its own onComplete).</summary>
		public static IObservable<LTDescr> OnCompleteAsync(this LTDescr descr)
		{
			var subject = new AsyncSubject<LTDescr>();
			var previous = descr.onComplete;
			descr.setOnComplete(() =>
			{
				if (previous != null)
				{
					previous();
				}
				subject.OnNext(descr);
				subject.OnCompleted();
			});
			return subject.AsObservable();
		}

		/// <summary>Emits the description once the LeanTween tween starts (after its delay).</summary>
		public static IObservable<LTDescr> OnStartAsync(this LTDescr descr)
		{
			var subject = new AsyncSubject<LTDescr>();
			descr.setOnStart(() =>
			{
				subject.OnNext(descr);
				subject.OnCompleted();
			});
			return subject.AsObservable();
		}
	}
}
