/*
 * Makes the attached Image flash: a delayed call set to loop fires every 0.5 seconds and starts a
 * 0.3-second alpha fade from 1 down to toAlpha, which on completion resets the color to opaque
 * white; OnDestroy cancels and releases both tweens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex {
	public class FlashingImage : MonoBehaviour {
		[SerializeField]
		private float toAlpha = 0.2f;

		private LTDescr delayCall;
		private LTDescr alphaTween;

		// Use this for initialization
		void Start () {
			Image image = this.GetComponent<Image>();
			this.delayCall = LeanTween.delayedCall (0.5f, () => {
				this.alphaTween = LeanTween.alpha(image.rectTransform, this.toAlpha, 0.3f)
				                           .setFrom(1f)
				                           .setOnComplete((object x)=>{image.color = Color.white;});;
			})
				.setLoopClamp();
		}

		void  OnDestroy() {
			if (this.delayCall != null) {
				LeanTween.cancel (this.delayCall.id);
				this.delayCall.cleanup();
				this.delayCall = null;
			}
			if (this.alphaTween != null) {
				LeanTween.cancel (this.alphaTween.id);
				this.alphaTween.cleanup();
				this.alphaTween = null;
			}
		}
	}
}
