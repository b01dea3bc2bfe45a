/*
 * Animates a status text image. GuardAnime activates it, slams it in from 4× scale and shakes it,
 * then fades it and grows it away; Fade only flashes it in and out. Both fetch the Image into
 * myImage first, and shake relies on that value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Codex;

namespace Codex
{
	public class StateTextController : MonoBehaviour
	{
		Image myImage;

		public void GuardAnime()
		{
			gameObject.SetActive( true );
			myImage = gameObject.GetComponent<Image>();
			myImage.SetAlpha( 0 );
			myImage.rectTransform.SetScale( new Vector3( 4 , 4 , 1 ) );
			LeanTween.alpha( myImage.rectTransform , 1.0f , 0.2f ).setEase( LeanTweenType.easeInCirc );
			var tween	= LeanTween.scale( myImage.rectTransform , Vector3.one , 0.2f ).setEase( LeanTweenType.easeInCirc );
			// Once the 0.2 s drop-in ends, the shake starts; after a 1 s delay the image fades
			// over 0.5 s while growing to 2× over 0.8 s.
			tween.setOnComplete
			(
				_ => 
				{
					StartCoroutine( shake() );
					LeanTween.alpha( myImage.rectTransform , 0.0f , 0.5f ).setDelay( 1.0f );
					LeanTween.scale( myImage.rectTransform , new Vector3( 2f, 2f, 1.0f ) , 0.8f ).setDelay( 1.0f ).setEase( LeanTweenType.easeInCirc );
				}
			);
		}

		public void Fade()
		{
			myImage = gameObject.GetComponent<Image>();
			myImage.SetAlpha( 0 );
			LeanTween.alpha( myImage.rectTransform , 1.0f , 0.1f ).setEase( LeanTweenType.easeInCirc );
			// The fade-out is delayed 1.2 s, so the image fades in over 0.1 s, holds, and is gone
			// at 1.4 s.
			LeanTween.alpha( myImage.rectTransform , 0.0f , 0.2f ).setDelay( 1.2f ).setEase( LeanTweenType.easeInCirc );
		}

		/// <summary>
		/// Moves the image away from its saved position by one offset each frame for ten frames,
		/// then puts it back. Random.Range with ints excludes 5, so x moves by 4 and y by 7.
		/// </summary>
		IEnumerator shake()
		{
			int Count   = 0;
			int vec     = 0;
			Vector3 oldPos = myImage.rectTransform.localPosition;
			while( Count < 10 )
			{
				myImage.rectTransform.localPosition = oldPos;
				int random = UnityEngine.Random.Range( 4 , 5 );
				
				Vector3 tmp = myImage.rectTransform.localPosition;
				switch( vec )
				{
					case 0:
						{
							tmp.x += random;
							break;
						}

					case 1:
						{
							tmp.y += ( random + 3 );
							break;
						}

					case 2:
						{
							tmp.x -= random;
							break;
						}

					case 3:
						{
							tmp.y -= ( random + 3 );
							break;
						}
				}
				
				myImage.rectTransform.localPosition = tmp;
				
				if( vec == 4 )
				{
					vec = 0;
				}

				vec++;
				Count++;
				yield return null;
			}

			myImage.rectTransform.localPosition = oldPos;
		}
	} // end of StateTextController
} // end of namespace Codex
