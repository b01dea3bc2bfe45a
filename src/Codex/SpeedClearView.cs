/*
 * Shows the remaining speed-clear count and animates additions to it. SetSpeedClearCount styles
 * the text by value. SpCountAddEffect wraps AnimAll, which plays the wave-clear animation, counts
 * the text up one step at a time, then plays the up and normal animations.
 */
using System;
using System.Collections;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;


using UniRx;
using UniRx.Triggers;

namespace Codex
{
public class SpeedClearView : Object2D
{
	[SerializeField] int speedClearCnt;
	[SerializeField] Text speedClearText;
	[SerializeField] TextMeshProUGUI addSpeedClearText;
	[SerializeField] UnityAnimationBase animator;


	public void SetSpeedClearCount(int count)
	{
		this.speedClearCnt = count;
		// Counts of 5 or less turn red and flash, and higher counts turn white. Zero slides the
		// panel to X -200 over 0.5 s, and a negative count slides it there in 0.1 s.
		if(this.speedClearCnt >= 0)
		{
			this.speedClearText.enabled = true;
			this.speedClearText.text = this.speedClearCnt.ToString();
			if(this.speedClearCnt <= 5)
			{
				this.speedClearText.color = Color.red;
				this.speedClearText.gameObject.SafeAddComponent<FlashingAnimationText>();
			}
			else if(this.speedClearCnt > 5)
			{
				this.speedClearText.color = Color.white;
				this.speedClearText.gameObject.RemoveComponent<FlashingAnimationText>();
			}

			if(0 == this.speedClearCnt)
			{
				this.rect.DOAnchorPosX(-200,0.5f);

			}
		}
		//エラーだったので閉じる。
		else
		{
			this.rect.DOAnchorPosX(-200,0.1f);
		}
	}


	/// <summary>
	/// SPカウント演出
	/// </summary>
	/// <returns>The <see cref="IObservable"/>.</returns>
	/// <param name="addsp">Addsp.</param>
	public IObservable<Unit> SpCountAddEffect(int addsp)
	{
		return Observable.FromCoroutine( () => AnimAll(addsp));
	}

	private IEnumerator AnimAll(int addsp)
	{
		var canvas = GetComponent<Canvas>();
		// Sorting is overridden only while the effect runs and is restored at the end.
		canvas.overrideSorting = true;
		int currentCnt = this.speedClearCnt;
		// The field jumps to the total at once, while the loop redraws from the old value. For
		// example, 3 plus 2 shows 4, then 5, 0.1 s apart.
		this.speedClearCnt+= addsp;

		this.addSpeedClearText.text = string.Format("+{0}",addsp);

		this.animator.PlayAnim("battlewavecleareffect");
		yield return this.animator.onEndAnimation().FirstOrDefault().StartAsCoroutine ();
		for( int i=1 ;i<=addsp;i++)
		{
			SetSpeedClearCount(currentCnt+i);
			yield return new WaitForSeconds( 0.1f );
		}

		this.animator.PlayAnim("speedclear@up");
		yield return this.animator.onEndAnimation().FirstOrDefault().StartAsCoroutine ();
		this.animator.PlayAnim("speedclear@normal");

		canvas.overrideSorting = false;
	}

}
}
