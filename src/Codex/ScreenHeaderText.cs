/*
 * Tweens a UI header text from dimmed, one height below rest, up into place, and can then hold and
 * slide it out above.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

namespace Codex
{
public class ScreenHeaderText : Object2D
{
	public UnityEngine.UI.Text text{get{return GetComponent<UnityEngine.UI.Text>();}}
	protected override void Awake ()
	{
		// For a height of 40, anchored Y starts at -40.
		rect.SetAnchoredPosY(-rect.sizeDelta.y);
		text.SetAlpha(0.6f);
	}

	/// <summary>
	/// Overridden to end at once without calling the base Start.
	/// </summary>
	protected override IEnumerator Start ()
	{
		yield break;
	}

	public Sequence halfTween()
	{
		var seq=DOTween.Sequence();
		seq.Append(rect.DOAnchorPosY(0.0f,1.0f).SetDelay(0.5f));
		seq.Join(text.DOFade(1.0f,1.0f).SetDelay(0.5f));
		return seq;
	}
	public Sequence fullTween()
	{
		var seq=DOTween.Sequence();
		seq.Append(rect.DOAnchorPosY(0.0f,1.0f).SetDelay(0.5f));
		seq.Join(text.DOFade(1.0f,1.0f).SetDelay(0.5f));
		// Holds three seconds, then moves to +height (40 in that example) and dims to 0.6.
		seq.AppendInterval(3.0f);
		seq.Append(rect.DOAnchorPosY(rect.sizeDelta.y,1.0f));
		seq.Join(text.DOFade(0.6f,1.0f));
		return seq;
	}
}
}
