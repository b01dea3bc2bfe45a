/*
 * Loops a loading animation from Start onward. When effect3 is set, it cycles spriteList onto
 * effect3 once per second. Otherwise it scales and fades two rings, the second starting 0.3s
 * later. Play and Stop also toggle the parent object, and Stop cancels only the tweens Play
 * started in the active mode.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using Unity.Linq;

using System.Collections.Generic;

namespace Codex
{
	public class LoadingViewController : Object2D
	{

		[SerializeField]
		private RectTransform effect1;

		[SerializeField]
		private RectTransform effect2;

		[SerializeField]
		private Image effect3;

		[SerializeField]
		private List<Sprite> spriteList;

		public LoadingViewController()
		{
		}

		protected override IEnumerator Start()
		{
			Play();
			yield break;
		}

		public void Play ()
		{
			gameObject.Parent().SetActive( true );

			// アニメーション時間
			float time = 2f;

			// 画像差し替えエフェクト
			if (effect3 != null) 
			{
				time = 1f;

				// LoadAnimation truncates the tweened value, so with 4 sprites the last index
				// shows only when the value reaches 3 at the end of a cycle.
				LeanTween.value( effect3.gameObject, LoadAnimation, 0f, spriteList.Count - 1, time )
					.setLoopClamp();
			}
			else
			{
				LeanTween.scale( effect1, new Vector3( 1f, 1f, 1f ), time )
					.setEase( LeanTweenType.easeOutCubic )
					.setLoopClamp();
				
				LeanTween.alpha( effect1, 0f, time )
					.setEase( LeanTweenType.easeOutCubic )
					.setLoopClamp();

				// The 0.3s delay offsets the second ring so both rings pulse out of step while
				// sharing the 2s period.
				LeanTween.scale( effect2, new Vector3( 1f, 1f, 1f ), time )
					.setDelay( 0.3f )
					.setEase( LeanTweenType.easeOutCubic )
					.setLoopClamp();
				
				LeanTween.alpha( effect2, 0f, time )
					.setDelay( 0.3f )
					.setEase( LeanTweenType.easeOutCubic )
					.setLoopClamp();
			}
		}

		public void Stop ()
		{
			gameObject.Parent().SetActive( false );

			// 画像差し替えエフェクト
			if (effect3 != null) 
			{
				LeanTween.cancel( effect3.gameObject );
			}
			else
			{
				LeanTween.cancel( effect1.gameObject );
				LeanTween.cancel( effect2.gameObject );
			}
		}

		/// <summary>
		/// Casting to int truncates toward zero, keeping the index within spriteList.
		/// </summary>
		void LoadAnimation(float num) 
		{
			int n = (int)num;
			effect3.sprite = spriteList[n];
		}
	}
}
