/*
 * Plays the level-up part of the battle result as one observable sequence. The fame animation runs
 * first. The ranking event point animation follows, if there is one. The exp layer then slides in,
 * followed by an optional exp bonus effect and the exp animation, which a click can skip. Next
 * comes one effect per in-progress quest_otukai_progress entry, and a final click ends the
 * sequence. The ranking event point and quest progress are read from shared DATAPOOL.ROOT fields
 * and cleared after they are shown. ExpBonusAnimation and RankUpAnimation each load a prefab, add
 * it under this object and return its completion stream.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SampleClass;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using Unity.Linq;
using Calvario;

namespace Codex {
	public class LevelupLayer : Object2D {
		[SerializeField]FameLayer fameLayer;
		[SerializeField]RankingLayer rankingLayer;
		[SerializeField]ExpLayer expLayer;
		[SerializeField]GameObject UpbringingFrame;

		public IObservable<Unit> onCompleteAsync( ResultPlayerChanges playerChanges, ResultGuardianData guardianChanges ){
		  // The coroutine gets the observer and the cancel token, and emits a value only at its
		  // very end. A cancelled run leaves through yield break without OnNext or OnCompleted.
		  return Observable.FromCoroutine<Unit> ((observer, cancel) => AnimationCore(observer, cancel, playerChanges, guardianChanges));
		}

		private IEnumerator AnimationCore( IObserver<Unit> observer, CancellationToken cancel, ResultPlayerChanges changes, ResultGuardianData guardianChanges ){
			yield return fameLayer.AnimAsync(changes).StartAsCoroutine();
			// Cancellation is checked only at this point and after the ranking animation; later
			// steps always run to the end.
			if(cancel.IsCancellationRequested)
			{
				yield break;
			}

			//イベントポイントのアニメーションを表示
			if((DATAPOOL.ROOT.ranking_event_point != null) && (DATAPOOL.ROOT.ranking_event_point.reward != 0))
			{
				// Runs only when a ranking event point exists with a nonzero reward. The point is
				// nulled afterwards so it is not shown again.
				rankingLayer.SetActive(true);
				yield return rankingLayer.AnimAsync().StartAsCoroutine();
				//表示したものは消す
				DATAPOOL.ROOT.ranking_event_point = null;
				if(cancel.IsCancellationRequested)
				{
					yield break;
				}
			}
			if( changes.IsRankup() ){
			}

      expLayer.SetActive(true);
      yield return expLayer.SlideInAnim(guardianChanges).StartAsCoroutine();

			//経験値にボーナスが掛かる場合
			if( guardianChanges.IsExpBonus() ){
				// The exp bonus effect must finish before the ExperienceBonusSitaji object is
				// turned on.
				yield return ExpBonusAnimation( guardianChanges.ExpBonusMag() ).StartAsCoroutine();
				expLayer.ExperienceBonusSitaji().SetActive(true);
			}

      // While StartAnim runs, a click on this object calls expLayer.Skip. The subscription is
      // disposed right after, so later clicks do not skip. The same trigger is reused for the
      // final click wait.
      ObservableEventTrigger eventTrigger = this.gameObject.SafeAddComponent<ObservableEventTrigger>();
      System.IDisposable dispose = eventTrigger.OnPointerClickAsObservable()
        .Subscribe( _ => expLayer.Skip()).AddTo(this.gameObject);

			//アニメーションをスタート
			yield return expLayer.StartAnim( guardianChanges ).StartAsCoroutine();

			dispose.Dispose();

			// The effect prefab is loaded only when at least one entry reports IsProgressOtukai.
			int progressOtukaiCount = DATAPOOL.ROOT.quest_otukai_progress.Count( o => o.SdOtukai().IsProgressOtukai() );
			if( progressOtukaiCount > 0 ){
				// お題進行アニメーションエフェクト
				GameObject otukaiUpdateEffectRes = null;
				yield return AssetLoader.loadPrefab("ResultQuestUpdateEffect").StartAsCoroutine(result => otukaiUpdateEffectRes = result);

				// The effects play one at a time, each waiting for its own completion before the
				// next is added.
				foreach( quest_otukai_progress_t progress in DATAPOOL.ROOT.quest_otukai_progress.Where( q => q.SdOtukai().IsProgressOtukai() ) ){
					// 表示
					ResultQuestUpdateEffect effect = this.gameObject.Add(otukaiUpdateEffectRes).GetComponent<ResultQuestUpdateEffect>();
					effect.SetData( progress );

					yield return effect.OnAnimationCompleteAsObservable().StartAsCoroutine();
				}
			}


			// Cleared after the effects, whether or not any were shown.
			DATAPOOL.ROOT.quest_otukai_progress = null;

			// A single click after everything has played completes the sequence.
			yield return eventTrigger
				.OnPointerClickAsObservable().FirstOrDefault().StartAsCoroutine();

			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		public IObservable<Unit> ExpBonusAnimation( float expbonusmag ){

			return AssetLoader.loadPrefab("ExperienceBonus").SelectMany( prefab => {
				ExperienceBonusEffect ret = gameObject.Add( prefab ).GetComponent<ExperienceBonusEffect>();
				ret.SetBonusMag( expbonusmag );
				return ret.onAnimationComplete();
			});
		}

		public IObservable<Unit> RankUpAnimation( int currRank, int prevRank ){

			return AssetLoader.loadPrefab("RankUpEffect").SelectMany( prefab => {
				RankUpEffect ret = gameObject.Add( prefab ).GetComponent<RankUpEffect>();
				ret.SetNewRank( currRank, prevRank );
				return ret.animationEndAsync();
			});
		}

		/// <summary>
		/// Shows or hides the UpbringingFrame object.
		/// </summary>
		public void IsUpbringing( bool isActive ) {
            UpbringingFrame.SetActive( isActive );
        }
  }
}
