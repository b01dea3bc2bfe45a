/*
 * Cancel button for skill selection: clicking it, wired once in Start, calls
 * BattlePlayer.SkillCancel. ShowButton slides it to x 0 over 0.2 s after a 0.2 s delay. HideButton
 * stops a pending show tween, slides the button out to an x equal to its own width, and returns an
 * observable of that slide's completion. IsShow tracks which of the two was called last.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class SkillCancelButton : MonoBehaviour
	{

		public RectTransform rectTransform
		{
			get
			{
				// Looked up once and cached.
				return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());
			}
		}

		private RectTransform _rectTransform;

		private LTDescr moveButtonTween;

		private void Start()
		{
			OnClickEvent();
		}

		public bool IsShow { get; private set; }

		public IObservable<LTDescr> ShowButton()
		{
			moveButtonTween = LeanTween.move(rectTransform, new Vector2(0f, rectTransform.anchoredPosition.y), 0.2f);
			moveButtonTween.setDelay(0.2f);
			IsShow = true;
			return null;
		}

		public IObservable<LTDescr> HideButton()
		{
			if (moveButtonTween != null)
			{
				LeanTween.cancel(moveButtonTween.uniqueId, true);
			}
			moveButtonTween = null;
			IsShow = false;
			return LeanTween.move(rectTransform, new Vector2(rectTransform.sizeDelta.x, rectTransform.anchoredPosition.y), 0.2f).OnCompleteAsync();
		}

		public void OnClickEvent()
		{
			GetComponent<Button>().OnClickAsObservable()
				.Subscribe(_ =>
			{
				BattlePlayer.Instance.SkillCancel();
			}).AddTo(gameObject);
		}
	} // end of SkillCancelButton
} // end of namespace Codex
