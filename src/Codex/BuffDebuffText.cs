/*
 * After a half-second pause, floats this text 100 units up while fading it out over one second,
 * then destroys it.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;

namespace Codex
{
public class BuffDebuffText : MonoBehaviour
{
	private void Start ()
	{
		LeanTween.moveLocalY(this.gameObject,this.transform.localPosition.y + 100,1.0f).setDelay(0.5f);
		LeanTween.alpha(this.gameObject.GetComponent<RectTransform>(),0f,1.0f).setDelay(0.5f).setOnComplete((_)=>{
			Destroy(this.gameObject);
		});
	}
}
}
