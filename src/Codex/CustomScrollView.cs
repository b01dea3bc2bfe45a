using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex
{
	/// <summary>A vertical list: cells are added under the ScrollRect's content; starts at the top.</summary>
	public class CustomScrollView : Object2D
	{
		[SerializeField]
		private ScrollRect _scrollRect;

		public ScrollRect scrollRect
		{
			get { return _scrollRect != null ? _scrollRect : (_scrollRect = GetComponent<ScrollRect>()); }
		}

		/// <summary>The object the cells live under.</summary>
		public GameObject content
		{
			get { return scrollRect != null && scrollRect.content != null ? scrollRect.content.gameObject : gameObject; }
		}

		protected override IEnumerator Start()
		{
			SetScrollPos(1f);
			yield break;
		}

		/// <summary>Instantiates the cell under the content and returns it.</summary>
		public GameObject AddCell(GameObject cellRes)
		{
			return content.Add(cellRes, TransformCloneType.KeepOriginal);
		}

		public IEnumerable<GameObject> Children()
		{
			return content.Children();
		}

		/// <summary>Vertical position, 1 the top and 0 the bottom.</summary>
		public void SetScrollPos(float verticalNormalizedPosition)
		{
			if (scrollRect != null)
			{
				scrollRect.verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition);
			}
		}
	}
}
