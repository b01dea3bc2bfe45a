/*
 * Turns a flat battle timeline into an ordered list of JALRARENTimelineSubscriber groups for
 * playback. Entries are grouped by turn, then by action_id, and non-ability groups are split again
 * by their does value. In a tutorial battle, the constructor then adds synthetic _TUTORIAL entries
 * chosen from the timeline and TutorialController state. Items, First and Timelines all expose the
 * same list that AddTimeline changes.
 */
using System.Collections.Generic;
using System.Linq;
using jalraren.battle.v20150427;
using System.Text;
using System;

namespace Codex {
/// <summary>
/// jalraren.battle.v20150427.JALRARENTimeLineをターンとアクションごとにグループしたものの集まり
/// </summary>
public class JALRARENTimelineContainer {
		private List<JALRARENTimelineSubscriber> mTimelines;

		public JALRARENTimelineContainer (JALRARENTimeLine[] timelines)
		{
			// A valid timeline holds at least one of these closing or skip entries; if none is
			// present, every entry is dumped through CodexUtil.DError.
			if (!timelines.Any (t => t.does == CDXstorytype.TURN_END || t.does == CDXstorytype.HALF_END ||
			            t.does == CDXstorytype.PROMPT || t.does == CDXstorytype.WAVE_CLEARED ||
			            t.does == CDXstorytype.STAGE_CLEARED || t.does == CDXstorytype.WAVE_LOSE || t.does == CDXstorytype.SKIP_DEAD || t.does == CDXstorytype.SKIP_PARALIZE)) {
					var builder = new StringBuilder ();
					builder.AppendLine ("タイムラインが不正");
					foreach (JALRARENTimeLine element in timelines) {
							builder.AppendLine (element.ToString ());
					}
					CodexUtil.DError (builder.ToString ());
			}

					mTimelines = new List<JALRARENTimelineSubscriber> ();

					var list = new List<JALRARENTimeLine[]> ();
					// GroupBy keeps the order in which each turn, and each action_id within it,
					// first appears, so the groups follow timeline order rather than sorted keys.
					foreach (var group1 in timelines.GroupBy (o => o.turn)) {
						var grouping = group1.GroupBy (o => o.action_id);
						foreach (var group in grouping) {
							list.Add (group.ToArray ());
						}
					}

					foreach (var datas in list) {
						// Only the first entry decides. A non-ability group with does values A, B,
						// A becomes two subscribers, [A, A] then [B]; a group starting with
						// ABILITY_HIT or ABILITY_DIFFERED stays whole.
						if(datas[0].does != CDXstorytype.ABILITY_HIT && datas[0].does != CDXstorytype.ABILITY_DIFFERED) {
							foreach(var g in datas.GroupBy(x => x.does)) {
								mTimelines.Add(new JALRARENTimelineSubscriber (g.ToArray ()));		
							}
						} else {
							mTimelines.Add(new JALRARENTimelineSubscriber (datas));
						}
					}

					// At most one tutorial branch applies; the returns below only skip the
					// remaining checks.
					if (BattlePlayer.Instance.IsTutorial ()) {
							if (timelines.Any (t => t.IsStartWave ())) {
									// A starting wave gets _TUTORIAL1 at the front and _TUTORIAL2
									// at the end.
									AddTimeline (CDXstorytype._TUTORIAL1, true);
									AddTimeline (CDXstorytype._TUTORIAL2);

							} else if (SingletonBase<TutorialController>.Instance.GetBattleTap () == 1) {
									// A tap state of 1 puts _TUTORIAL2 at the front; a state of 2
									// appends it at the end.
									AddTimeline (CDXstorytype._TUTORIAL2, true);
							} else if (SingletonBase<TutorialController>.Instance.GetBattleTap () == 2) {
									AddTimeline (CDXstorytype._TUTORIAL2);
							} else {
									var t0 = timelines.FirstOrDefault (t => t.does == CDXstorytype.TURNCHANGE);
									if (t0 != null && t0.turn == 0 && t0.wave == 0) {
											AddTimeline (CDXstorytype._TUTORIAL2, true);
											AddTimeline (CDXstorytype._TUTORIAL2);
									} else {
											var next = timelines.FirstOrDefault (t => t.does == CDXstorytype.NEXTWAVE);
											if (next != null) {

													// Before and After give -1 when opt lacks the value,
													// so such an entry matches neither wave pair.
													if (JALRARENTimelineUtil.Before (next) == 1 && JALRARENTimelineUtil.After (next) == 2) {
															AddTimeline (CDXstorytype._TUTORIAL2, true);
															AddTimeline (CDXstorytype._TUTORIAL2);
															return;
													} else if (JALRARENTimelineUtil.Before (next) == 2 && JALRARENTimelineUtil.After (next) == 3) {
															AddTimeline (CDXstorytype._TUTORIAL2, true);
															AddTimeline (CDXstorytype._TUTORIAL2);
															return;
													}
											}
											if (timelines.Any (t => t.does == CDXstorytype.ABILITY_USE && JALRARENTimelineUtil.AbilityId (t) == 1000472)) {
													AddTimeline (CDXstorytype._TUTORIAL2, true);
													AddTimeline (CDXstorytype._TUTORIAL2);
													return;
											}

											// A cleared stage gets _TUTORIAL2 only at the end.
											if (timelines.Any (t => t.does == CDXstorytype.STAGE_CLEARED)) {
													AddTimeline (CDXstorytype._TUTORIAL2);
													return;
											}

											// Failing all else, a turn start at wave 1, turn 0
											// gets it only at the front.
											if (timelines.Any (t => t.does == CDXstorytype.TURN_START && t.wave == 1 && t.turn == 0)) {
													AddTimeline (CDXstorytype._TUTORIAL2, true);
											}

									}
							}
					}
		}

		/// <summary>The groups in playing order.</summary>
		public List<JALRARENTimelineSubscriber> Items { get { return mTimelines; } }

		/// <summary>The handlers the battle player registered, one per kind of group.</summary>
		public List<JALRARENTimelineSubscriber> subsccriber = new List<JALRARENTimelineSubscriber> ();

		/// <summary>
		/// Enumerable.First throws InvalidOperationException when there are no groups.
		/// </summary>
		public JALRARENTimelineSubscriber First ()
		{
				return mTimelines.First ();
		}

		/// <summary>
		/// 記録されたTimelineのリストが帰ってくるよ
		/// </summary>
		public List<JALRARENTimelineSubscriber> Timelines ()
		{
				return mTimelines;
		}

		///------------チュートリアル用に後からcdxTimelineを生成する-----------------

		/// <summary>
		/// type(CDXstorytype)をPLAYERのtimelineに設定して追加するメソッド
		/// _TUTORIAL1, _TUTORIAL2, _TUTORIAL3, WAVE_LOSE 以外の場合は空のtimelineを追加する
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="insertFirst">If set to <c>true</c> insert first.</param>
		public void AddTimeline (CDXstorytype type, bool insertFirst = false)
		{
				// For types outside the four cases the list stays empty, and an empty subscriber
				// is still added.
				var timeline = new List<JALRARENTimeLine> ();

				switch (type) {
				case CDXstorytype._TUTORIAL1:
				case CDXstorytype._TUTORIAL2:
				case CDXstorytype._TUTORIAL3:
				case CDXstorytype.WAVE_LOSE:
						timeline.Add (new JALRARENTimeLine (type) {
								side = CDXsidecode.PLAYER,
								who = 1,
						});

						break;
				}

				// Inserting at index 0 makes the entry play before every existing group.
				if (insertFirst) {
						mTimelines.Insert (0, new JALRARENTimelineSubscriber (timeline.ToArray ()));
				} else {
						mTimelines.Add (new JALRARENTimelineSubscriber (timeline.ToArray ()));
				}
		}
}
}
