/*
 * Builds a vertical list inside a ScrollRect from tableData and scrolls it to a chosen row.
 * UpdateContents destroys the previous cells, clones the hidden cellBase once per item, stacks
 * each clone below the last using CellHeightAtIndex plus spacing, then sizes the content to fit.
 * MoveScrollBarPos repeats the same height sum to find a row's offset and turns it into a
 * normalized scroll position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Codex
{
	/// <summary>
	/// A vertical table: one cell (a copy of cellBase) per item of tableData, stacked from the top of
	/// the ScrollRect's content with the height CellHeightAtIndex gives.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class TableViewController<T> : Object2D
	{
		[SerializeField]
		private TableViewCell<T> cellBase;
		[SerializeField]
		private float spacingHeight = 4f;

		protected List<T> tableData = new List<T>();
		private readonly List<TableViewCell<T>> cells = new List<TableViewCell<T>>();

		private ScrollRect _scrollRect;
		protected ScrollRect scrollRect
		{
			get { return _scrollRect != null ? _scrollRect : (_scrollRect = GetComponent<ScrollRect>()); }
		}

		protected virtual float CellHeightAtIndex(int index)
		{
			return cellBase != null ? cellBase.Height : 0f;
		}

		/// <summary>Rebuilds the cells from tableData.</summary>
		protected void UpdateContents()
		{
			var content = scrollRect.content;
			if (cellBase != null)
			{
				cellBase.gameObject.SetActive(false);
			}
			foreach (var cell in cells)
			{
				if (cell != null)
				{
					UnityEngine.Object.Destroy(cell.gameObject);
				}
			}
			cells.Clear();

			float top = 0f;
			for (int i = 0; i < tableData.Count; i++)
			{
				var obj = UnityEngine.Object.Instantiate(cellBase.gameObject) as GameObject;
				obj.transform.SetParent(content, false);
				obj.SetActive(true);
				var cell = obj.GetComponent<TableViewCell<T>>();
				cell.tableView = this;
				cell.DataIndex = i;
				cell.Height = CellHeightAtIndex(i);
				cell.Top = new Vector2(0f, -top);
				cell.UpdateContent(tableData[i]);
				cells.Add(cell);
				// Heights 100 and 100 with spacing 4 put rows at 0 and -104 and leave top at 208;
				// the trailing spacing is removed below, giving content height 204.
				top += cell.Height + spacingHeight;
			}
			var size = content.sizeDelta;
			size.y = Mathf.Max(0f, top - spacingHeight);
			content.sizeDelta = size;
		}

		/// <summary>Scrolls so the row at index comes to the top.</summary>
		public virtual void MoveScrollBarPos(int index = -1, float duration = 0.5f)
		{
			if (index < 0 || tableData.Count <= 1)
			{
				return;
			}
			float rowTop = 0f;
			for (int i = 0; i < index && i < tableData.Count; i++)
			{
				rowTop += CellHeightAtIndex(i) + spacingHeight;
			}
			float scrollable = scrollRect.content.rect.height - rect.rect.height;
			// 1 is the top; a row 104 down in 200 scrollable units gives 0.48, and content no
			// taller than the view stays at the top.
			float position = scrollable <= 0f ? 1f : 1f - Mathf.Clamp01(rowTop / scrollable);
			if (duration <= 0f)
			{
				scrollRect.verticalNormalizedPosition = position;
			}
			else
			{
				scrollRect.DOVerticalNormalizedPos(position, duration);
			}
		}
	}
}
