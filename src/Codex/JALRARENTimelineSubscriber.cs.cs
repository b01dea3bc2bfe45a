using System.Collections.Generic;
using System.Linq;
using jalraren.battle.v20150427;

namespace Codex {
/// <summary>
/// アクションごとのtimelineを保持し、順に進めるクラス
/// </summary>
public class JALRARENTimelineSubscriber {
		/// <summary>
		/// Position of the current entry; it starts at 0, so the first entry is the one read before
		/// any NextTimeline call.
		/// </summary>
		private int mIndex;
		private JALRARENTimeLine[] timeline;

		public JALRARENTimelineSubscriber (JALRARENTimeLine[] timelines)
		{
				mIndex = 0;
				timeline = timelines;
		}

		/// <summary>
		/// A handler for one kind of timeline group: DoTimeline plays every group whose kind is
		/// targetTiming through doit.
		/// </summary>
		public JALRARENTimelineSubscriber (CDXstorytype timing, System.Func<JALRARENTimeLine[], System.IObservable<UniRx.Unit>> handler)
		{
				targetTiming = timing;
				play = handler;
		}

		private System.Func<JALRARENTimeLine[], System.IObservable<UniRx.Unit>> play;

		public CDXstorytype targetTiming { get; private set; }

		public System.IObservable<UniRx.Unit> doit (JALRARENTimelineSubscriber row)
		{
				return play (row.GetTimeline ());
		}

		public JALRARENTimeLine[] GetTimeline ()
		{
				return timeline;
		}

		/// <summary>
		/// タイムラインの次へ進める
		/// </summary>
		/// <returns>The timeline.</returns>
		public JALRARENTimeLine NextTimeline ()
		{
				// Advances before reading, so calling this at the last entry throws
				// IndexOutOfRangeException; check IsReachedLastLog first.
				mIndex++;
				return timeline [mIndex];
		}

		/// <summary>
		/// このタイムラインにプレイヤーのactionが含まれていたらtrue、含まれていなかったらfalse
		/// </summary>
		/// <returns><c>true</c>, if player actions was hased, <c>false</c> otherwise.</returns>
		public bool has_PlayerActions ()
		{
			return storylogmisc.has_PlayerActions (timeline);
		}

		/// <summary>
		/// このタイムラインにエネミーのactionが含まれていたらtrue、含まれていなかったらfalse
		/// </summary>
		public bool has_EnemyActions ()
		{
			return storylogmisc.has_EnemyActions (timeline);
		}

		/// <summary>
		/// このタイムラインにプレイヤーの毒ダメージが含まれていたらtrue
		/// </summary>
		/// <returns><c>true</c>, if player poisonnes was hased, <c>false</c> otherwise.</returns>
		public bool has_PlayerPoisonnes ()
		{
				return storylogmisc.has_PlayerPoisonnes (timeline);
		}

		/// <summary>
		/// このタイムラインに敵の毒ダメージが含まれていたらtrue
		/// </summary>
		public bool has_EnemyPoisonnes ()
		{
				return storylogmisc.has_EnemyPoisonnes (timeline);
		}

		/// <summary>
		/// このタイムラインの中に次のウェイブが含まれていたらtrue
		/// </summary>
		public bool has_NextWave ()
		{
			return timeline.has_NextWave ();
		}

		/// <summary>
		/// このタイムラインにターンチェンジが含まれていたらtrue
		/// </summary>
		public bool has_TurnChange ()
        {
            return timeline.has_TurnChange ();
        }

		/// <summary>
		/// チェックしているタイムラインの最後である場合はtrueを返します
		/// </summary>
		public bool IsReachedLastLog ()
		{
				// Also true for an empty array (0 >= -1).
				return mIndex >= timeline.Length - 1;
		}

		/// <summary>
		/// 値がtrueであるものを選びリストで取得し、true以外のものはtimelineに残します。
		/// </summary>
		public IEnumerable<JALRARENTimeLine> Where (System.Func<JALRARENTimeLine, bool> predicate)
		{
				// Except uses the element type's equality and also removes duplicates from what is
				// left.
				var selected = System.Linq.Enumerable.Where (timeline, predicate);
				// Removes the matched entries from this subscriber; the return value is a lazy
				// query over the old array, so it is evaluated against that array on each
				// enumeration.
				timeline = timeline.Except (selected).ToArray ();
				return selected;
		}

		/// <summary>
		/// 条件に合うtimelineの数を返します。
		/// </summary>
		public int Count (System.Func<JALRARENTimeLine, bool> predicate)
		{
				return System.Linq.Enumerable.Count (System.Linq.Enumerable.Where (timeline, predicate));
		}

		/// <summary>
		/// 最初のtimelineのCDXstorytypeを返します
		/// </summary>
		public CDXstorytype does ()
		{
				// Throws InvalidOperationException when the array is empty, as the arrays added by
				// AddTimeline for untreated types are.
				return timeline.First ().does;
		}
}
}
