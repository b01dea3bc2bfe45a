/*
 * Shows an animated clock that fades in, spins its two hands, then shrinks and fades out before
 * destroying itself. Awake must find the child objects "long" and "short".
 */
using UnityEngine;
using UnityEngine.UI;
using Codex;

public class DelayEffectController : MonoBehaviour {

	Image Clock;
	Image LongHand;
	Image ShortHand;

	void Awake(){
		this.Clock 	   = GetComponent<Image>();
		this.LongHand  = transform.Find("long").GetComponent<Image>();
		this.ShortHand = transform.Find("short").GetComponent<Image>();
	}

	// Use this for initialization
	void Start () {
	
		var fadeTime = 0.6f;

		var waitTime = 1.5f;

		this.Clock.SetAlpha(0);
		this.LongHand.SetAlpha(0);
		this.ShortHand.SetAlpha(0);


		LeanTween.alpha(Clock.rectTransform, 1, fadeTime);
		LeanTween.alpha(LongHand.rectTransform, 1, fadeTime);
		LeanTween.alpha(ShortHand.rectTransform, 1, fadeTime);


		// The long hand turns a full circle every 0.5 s from 150°, and the short hand every 4 s
		// from 20°. Clamp looping restarts each turn from its start angle.
		LeanTween.value(gameObject, 150, 150 + 360, 0.5f ).
			setLoopClamp().
			setOnUpdate((float z) =>{
				LongHand.rectTransform.eulerAngles = new Vector3(0, 0, z);
			});


		LeanTween.value(gameObject,  20, 20 + 360,  4f).
			setLoopClamp().
			setOnUpdate((float z) =>{
				ShortHand.rectTransform.eulerAngles = new Vector3(0, 0, z);
			});



		// The shrink runs for 1.8 s (0.6 × 3) from 1.5 s, so destruction happens at 3.3 s. The
		// fades finish at 2.1 s, so the clock is already invisible for most of the shrink.
		LeanTween.scale(Clock.rectTransform,  Vector3.zero, fadeTime * 3).setDelay( waitTime ).setOnComplete(_ =>{
			Destroy(gameObject);
		});

		LeanTween.alpha(Clock.rectTransform,  0, fadeTime).setDelay( waitTime );
		LeanTween.alpha(LongHand.rectTransform, 0, fadeTime).setDelay( waitTime );
		LeanTween.alpha(ShortHand.rectTransform, 0, fadeTime).setDelay( waitTime );



	}

}
