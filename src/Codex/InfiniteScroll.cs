using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Codex
{
	/// <summary>
	/// A vertical list that reuses a fixed number of rows (copies of itemBase): as the content
	/// scrolls, a row leaving one end moves to the other and onUpdateItem refills it with the row
	/// index it now shows. The IInfiniteScrollSetup components on the object are told once the rows
	/// exist.
	/// </summary>
	public class InfiniteScroll : UIBehaviour
	{
		[System.Serializable]
		public class OnItemPositionChange : UnityEvent<int, GameObject> { }

		[SerializeField]
		private RectTransform itemBase;
		[SerializeField]
		private int instantateItemCount = 9;

		public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

		[System.NonSerialized]
		public List<RectTransform> m_itemList = new List<RectTransform>();

		private RectTransform rectTransform;
		private float diffPreFramePosition;
		private int currentItemNo;

		/// <summary>Height of one row.</summary>
		public float ItemScale
		{
			get { return itemBase != null ? itemBase.sizeDelta.y : 0f; }
		}

		private float AnchoredPosition
		{
			get { return -rectTransform.anchoredPosition.y; }
		}

		private IEnumerator Start()
		{
			rectTransform = GetComponent<RectTransform>();
			if (itemBase == null)
			{
				yield break;
			}
			itemBase.gameObject.SetActive(false);
			for (int i = 0; i < instantateItemCount; i++)
			{
				var item = UnityEngine.Object.Instantiate(itemBase.gameObject).GetComponent<RectTransform>();
				item.SetParent(transform, false);
				item.name = itemBase.name + i;
				item.anchoredPosition = new Vector2(0f, -ItemScale * i);
				item.gameObject.SetActive(true);
				m_itemList.Add(item);
			}
			foreach (var setup in GetComponents<IInfiniteScrollSetup>())
			{
				setup.OnPostSetupItems();
			}
			for (int i = 0; i < m_itemList.Count; i++)
			{
				onUpdateItem.Invoke(i, m_itemList[i].gameObject);
			}
		}

		private void Update()
		{
			if (m_itemList.Count == 0 || ItemScale <= 0f)
			{
				return;
			}
			// Scrolled down: the top row goes to the bottom.
			while (AnchoredPosition - diffPreFramePosition < -ItemScale * 2)
			{
				diffPreFramePosition -= ItemScale;
				var item = m_itemList[0];
				m_itemList.RemoveAt(0);
				m_itemList.Add(item);
				item.anchoredPosition = new Vector2(0f, -ItemScale * (instantateItemCount + currentItemNo));
				onUpdateItem.Invoke(currentItemNo + instantateItemCount, item.gameObject);
				currentItemNo++;
			}
			// Scrolled up: the bottom row goes to the top.
			while (AnchoredPosition - diffPreFramePosition > 0 && currentItemNo > 0)
			{
				diffPreFramePosition += ItemScale;
				int last = m_itemList.Count - 1;
				var item = m_itemList[last];
				m_itemList.RemoveAt(last);
				m_itemList.Insert(0, item);
				currentItemNo--;
				item.anchoredPosition = new Vector2(0f, -ItemScale * currentItemNo);
				onUpdateItem.Invoke(currentItemNo, item.gameObject);
			}
		}
	}
}
