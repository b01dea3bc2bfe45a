/*
 * Slides a boss-name banner in from the right edge of the screen, then fades it out and destroys
 * it. Awake caches the root rect and the "Name" and "Obi" children that Start animates, and
 * SetBossName only sets the text.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

namespace Codex
{
public class BossNameController : MonoBehaviour {

	private RectTransform myRect;

	/// <summary>
	/// Final anchored X of the slide-in. The start X is Screen.width, so the banner moves from
	/// right to left.
	/// </summary>
	private const int _endPos = -360;

	private Text _BossName;
	private RectTransform _Obi;

	private void Awake(){
		myRect = this.transform.GetComponent<RectTransform>();
		_BossName = this.transform.FindChild("Name").GetComponent<Text>();
		_Obi = this.transform.FindChild("Obi").GetComponent<RectTransform>();
	}

	public void SetBossName(string name)
	{
		this._BossName.text = name;
	}
	

	private void Start () {
		float time = 1.0f;

		CodexUtil.SetPositionX(myRect,Screen.width);

		LeanTween.value(this.gameObject,Screen.width,_endPos,time).setOnUpdate((float value)=>{
			myRect.anchoredPosition = new Vector2(value,myRect.anchoredPosition.y);
		}).setEase(LeanTweenType.easeInOutCirc).setOnComplete(()=>{
			//1:00色にしたテキストを0.00に		
			LeanTween.value(this.gameObject,1.0f,0f,time).setOnUpdate((float value)=>{_BossName.color = new Color(_BossName.color.r,_BossName.color.g,_BossName.color.b,value);}).setDelay(time/2f).setEase(LeanTweenType.easeInQuart);			
			// Both fades start half a second after the slide ends and finish 1.5 s after it,
			// before the 2 s destroy.
			LeanTween.alpha(_Obi,0f,time).setDelay(time/2f).setEase(LeanTweenType.easeInQuart);

			//2秒後、このオブジェクトを削除する
			LeanTween.delayedCall(2.0f,()=>{
				Destroy(this.gameObject);
			});

		});
	}
}
}
