/*
 * Plays a one-off pop on its own RectTransform and reports when that tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>
	/// プレイヤーMP、増加する演出本体
	/// </summary>
	public class PlayerMpAnimation : MonoBehaviour {

		private RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>();}
		}

		private Image image
		{
			get { return GetComponent<Image> ();}
		}

		void Awake()
		{
		}
	
		/// <summary>
		/// 演出スタート
		/// 拡大して元サイズに小さくなっていく演出
		/// </summary>
		public IObservable<LTDescr> StartAnimationAsync()
		{	
			// Scales from 1.4 down to 1 over 0.6 seconds, and the object is destroyed when the
			// tween completes.
			var result = LeanTween.scale (this.rectTransform, new Vector2 (1f, 1f), 0.6f);
			result.setFrom (new Vector2 (1.4f, 1.4f));
			result.setEase (LeanTweenType.easeInQuart);
			result.setDestroyOnComplete (true);

			return result.OnCompleteAsync ();
		}
	}
}
