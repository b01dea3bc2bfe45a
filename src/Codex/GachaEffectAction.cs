/*
 * Plays a two-layer reveal: two mask rectangles widen from 0 to 512 while the effect images inside
 * them fade from 0.3 alpha to transparent. The second layer lags the first by 0.12 seconds. Awake
 * caches the four child transforms and the masks' starting sizes. Each EffectAction call restores
 * those sizes before it starts new tweens, so Awake must run before EffectAction.
 */
using UnityEngine;
using SRPG;
using UnityEngine.UI;

namespace Codex
{
	public class GachaEffectAction : MonoBehaviour 
	{
		RectTransform _mask;
		RectTransform _mask2;
		RectTransform _Effect1;
		RectTransform _Effect2;
		
		/// <summary>
		/// Starting mask sizes, captured once in Awake and written back at the top of every
		/// EffectAction.
		/// </summary>
		Vector2 defultSize = new Vector2 ();
		Vector2 defultSize2 = new Vector2 ();
		
		void Awake()
		{
			_mask = transform.FindChild ("mask1").GetComponent<RectTransform> ();
			_mask2 = transform.FindChild ("mask2").GetComponent<RectTransform> ();
			_Effect1 = _mask.transform.FindChild ("Effect").GetComponent<RectTransform> ();
			_Effect2 = _mask2.transform.FindChild ("Effect").GetComponent<RectTransform> ();
			
			defultSize = _mask.sizeDelta;
			defultSize2 = _mask2.sizeDelta;
		}
		
		public void EffectAction()
		{
			_mask.sizeDelta = defultSize;
			_mask2.sizeDelta = defultSize2;
			
			var _time = 1f;
			var _position = 0f;
			
			_Effect1.GetComponent<Image>().SetAlpha(0.3f);
			_Effect2.GetComponent<Image>().SetAlpha(0.3f);
			// With _time at 1, the alpha stays at 0.3 for 0.5 s and then fades to 0 over 0.5 s;
			// the second image starts its fade at 0.62 s.
			LeanTween.alpha(_Effect1,0,_time/2f).setDelay(_time/2f).setEase(LeanTweenType.easeOutQuart);
			LeanTween.alpha(_Effect2,0,_time/2f).setDelay(_time/2f+0.12f).setEase(LeanTweenType.easeOutQuart).setOnComplete(()=>
			                                                                                                                     {
			});
			
			
			// Width runs from 0 to 512 over 1 s, and height is set to 512 on every update,
			// whatever the captured default height was.
			LeanTween.value(this.gameObject,_position,512,_time).setEase(LeanTweenType.easeOutQuart).setOnUpdate(
				(float x)=>{
					_mask.sizeDelta = new Vector2(x,512);
				});
			
			// Same widening for the second mask, delayed by the same 0.12 s as the second fade.
			LeanTween.value(this.gameObject,_position,512,_time).setDelay(0.12f).setEase(LeanTweenType.easeOutQuart).setOnUpdate(
				(float x)=>{
					_mask2.sizeDelta = new Vector2(x,512);
				});
		}
		void Update () {
	
		}
	}
}
