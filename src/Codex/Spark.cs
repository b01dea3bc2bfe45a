/*
 * Animates one spark instance spawned by SparkEffect: it fades out, is scaled up and gets one of
 * four random rotation values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class Spark : MonoBehaviour
	{
		RectTransform rectTransform{ get { return GetComponent<RectTransform>();} }

		public void animeStart( float delay , float scale , bool end = false )
		{
			LeanTween.alpha( rectTransform , 0.0f , delay );
			if( end )
			{
				rectTransform.SetScale( rectTransform.localScale*scale );
				// The end spark is scaled twice. With 2.6 it jumps to 2.6× at once, then the tween
				// target, computed from that new scale, takes it to 6.76× over 5.2 s.
				LeanTween.scale( rectTransform , rectTransform.localScale*scale , scale*2.0f );
			}
			else
			{
				rectTransform.SetScale( rectTransform.localScale*scale );
			}

			var rot = rectTransform.rotation;
			UnityEngine.Random.seed 			= UnityEngine.Random.Range( 0 , 180 );
			
			switch( UnityEngine.Random.Range( 0 , 4 ) )
			{
				case 0:
				{
					rot.z = 0;
				}
				break;
				case 1:
				{
					rot.z = 90;
				}
				break;
				case 2:
				{
					rot.z = 180;
				}
				break;
				case 3:
				{
					rot.z = 270;
				}
				break;
				default:
				{
					rot.z = 10;
				}
				break;
			}
			
			rectTransform.rotation = rot;
		}
	} // end of Spark
} // end of namespace Codex
