using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>
	/// Base of the game's UI parts: a UIBehaviour with its RectTransform and CanvasGroup at hand.
	/// Subclasses override Awake, the coroutine Start, OnEnable and OnDestroy.
	/// </summary>
	public class Object2D : UIBehaviour, ISpriteUser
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

		private Image _image;
		/// <summary>The part's own Image.</summary>
		public Image image
		{
			get { return _image != null ? _image : (_image = GetComponent<Image>()); }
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

		/// <summary>Destroys the part's object (at the end of the frame).</summary>
		public void Destroy()
		{
			UnityEngine.Object.Destroy(gameObject);
		}

		public void SetActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}

		public bool GetActive()
		{
			return gameObject.activeSelf;
		}
	}
}
