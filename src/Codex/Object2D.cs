using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Codex
{
	/// <summary>
	/// Base of the game's UI parts: a UIBehaviour with its RectTransform and CanvasGroup at hand.
	/// Subclasses override Awake, the coroutine Start, OnEnable and OnDestroy.
	/// </summary>
	public class Object2D : UIBehaviour
	{
		private RectTransform _rect;
		public RectTransform rect
		{
			get { return _rect != null ? _rect : (_rect = GetComponent<RectTransform>()); }
		}

		private CanvasGroup _canvasGroup;
		public CanvasGroup canvasGroup
		{
			get { return _canvasGroup != null ? _canvasGroup : (_canvasGroup = gameObject.SafeAddComponent<CanvasGroup>()); }
		}

		protected virtual void Awake()
		{
		}

		protected virtual IEnumerator Start()
		{
			yield break;
		}

		protected virtual void OnEnable()
		{
		}

		protected override void OnDestroy()
		{
		}

		public bool GetActive()
		{
			return gameObject.activeSelf;
		}
	}
}
