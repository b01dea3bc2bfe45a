/*
 * Plays the spark burst used by the skill button's awakening. It alternately spawns spark1 and
 * spark2 children, each animated by Spark, with shrinking pauses between them, then a large final
 * spark. After that it resumes the animator and destroys itself. OnStopAnim freezes the animator,
 * and the burst sets it running again.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Unity.Linq;

namespace Codex
{
	public class SparkEffect : MonoBehaviour {
		[SerializeField]
		GameObject	spark1;
		[SerializeField]
		GameObject	spark2;

		[SerializeField]
		Animator 	anim;

		float delaytime;
		float animeTime = 0.015f;
		float scale = 1.5f;

		IEnumerator SparkAnimation()
		{
			// Eight rounds of two sparks, whose pauses add up to 2 × 0.39 = 0.78 s; with the 0.01,
			// 0.41 and 0.51 s waits below, the whole burst lasts about 1.71 s. The last three
			// rounds use scale 1.7.
			for( int i = 0; i < 8; i++)
			{
				switch( i )
				{
					case 0: delaytime 	= 0.08f; scale 	= 1.3f;		break;
					case 1: delaytime 	= 0.07f; scale 	= 1.3f;		break;
					case 2: delaytime 	= 0.06f; scale 	= 1.3f;		break;
					case 3: delaytime 	= 0.06f; scale 	= 1.3f;		break;
					case 4: delaytime 	= 0.06f; scale 	= 1.3f;		break;
					case 5: delaytime 	= 0.03f; scale 	= 1.7f;		break;
					case 6: delaytime 	= 0.02f; scale 	= 1.7f;		break;
					case 7: delaytime 	= 0.01f; scale 	= 1.7f;		break;
					case 8: delaytime 	= 0.01f; scale 	= 1.7f;		break;
				}
				
				var obj = gameObject.Add(spark1);
				obj.GetComponent<Spark>().animeStart( animeTime , scale );
				yield return new WaitForSeconds( delaytime );
				
				obj = gameObject.Add(spark2);
				obj.GetComponent<Spark>().animeStart( animeTime , scale );
				yield return new WaitForSeconds( delaytime );
			}
			
			var object1 = gameObject.Add(spark1);
			object1.GetComponent<Spark>().animeStart( animeTime , scale );
			yield return new WaitForSeconds( delaytime );
			
			var object2 = gameObject.Add(spark2);
			object2.GetComponent<Spark>().animeStart( 0.4f , 2.6f , true );
			yield return new WaitForSeconds( 0.41f );
			
			// スパーク完了
			anim.speed = 1.0f;
			yield return new WaitForSeconds( 0.51f );

			gameObject.Destroy();
		}

		// スキル演出のタイミングについての処理
		public void OnStopAnim()
		{
			anim.speed = 0f;
		}

		public IObservable<Unit> ObservableSparkAnimation()
		{
			return Observable.FromCoroutine( SparkAnimation );
		}
	}
}
