/*
 * Loops a connecting animation from Start onward, in one of two modes. When effect3 is set, it
 * cycles the sprites of spriteList onto effect3 once per second. Otherwise it repeatedly scales
 * and fades two rings, with effect2 lagging 0.3s behind. Play and Stop also show and hide the
 * parent object, and Stop cancels the tweens on whichever objects Play animated.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using Unity.Linq;

using System.Collections.Generic;

namespace Codex
{
	public class ConnectingViewController : Object2D
	{

		[SerializeField]
		private RectTransform effect1;

		[SerializeField]
		private RectTransform effect2;

		[SerializeField]
		private Image effect3;

		[SerializeField]
		private List<Sprite> spriteList;

		public ConnectingViewController()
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

				// The value runs from 0 to Count-1 and LoadAnimation truncates it. With 4 sprites,
				// indices 0–2 each hold about a third of the cycle and index 3 appears only at its
				// very end.
				LeanTween.value( effect3.gameObject, LoadAnimation, 0f, spriteList.Count - 1, time )
					.setLoopClamp();
			}
			else
			{
				// The tween only sets the target scale of 1; setLoopClamp restarts from the
				// starting scale each cycle, so the ring's initial size comes from the scene.
				LeanTween.scale( effect1, new Vector3( 1f, 1f, 1f ), time )
					.setEase( LeanTweenType.easeOutCubic )
					.setLoopClamp();
				
				LeanTween.alpha( effect1, 0f, time )
					.setEase( LeanTweenType.easeOutCubic )
					.setLoopClamp();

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
		/// Truncates rather than rounds the tweened float, so the index stays within spriteList.
		/// </summary>
		void LoadAnimation(float num) 
		{
			int n = (int)num;
			effect3.sprite = spriteList[n];
		}
	}
}
