/*
 * Base class for table cells. It holds the owning controller, a data index and a per-item update
 * hook, and exposes the cell's height, top and bottom edges in the anchored position space of its
 * `RectTransform`.
 */
using UnityEngine;

namespace Codex
{
    public class TableViewCell<T> : Object2D
    {
        public TableViewController<T> tableView;

		/// <summary>
		/// Does nothing here. Subclasses override it to display their item.
		/// </summary>
		public virtual void UpdateContent(T itemData)
        {

        }

        public int DataIndex { get; set; }

        public float Height
        {
            get { return rect.sizeDelta.y; }
            set
            {
                var sizeDelta = rect.sizeDelta;
                sizeDelta.y = value;
                rect.sizeDelta = sizeDelta;
            }
        }

        public Vector2 Top
        {
			get
			{
				// Local corners come in the order bottom-left, top-left, top-right, bottom-right,
				// so `corners[1].y` is the top edge's offset from the pivot. Example: height 328
				// with a centred pivot gives +164, so an anchored y of -200 yields a top at -36.
				Vector3[] corners = new Vector3[4];
				rect.GetLocalCorners(corners);
				return rect.anchoredPosition + new Vector2(0, corners[1].y);
			}

			set
			{
				Vector3[] corners = new Vector3[4];
				rect.GetLocalCorners(corners);
				// The inverse of the getter: the pivot is placed so that the top edge lands on the
				// given value.
				rect.anchoredPosition = value - new Vector2(0, corners[1].y);
			}
        }

        public Vector2 Bottom
        {
			get
			{
				Vector3[] corners = new Vector3[4];
				rect.GetLocalCorners(corners);
				// `corners[3]` is bottom-right, so its y value is the bottom edge's offset from
				// the pivot.
				return rect.anchoredPosition + new Vector2(0, corners[3].y);
			}

			set
			{
				Vector3[] corners = new Vector3[4];
				rect.GetLocalCorners(corners);
				rect.anchoredPosition = value - new Vector2(0, corners[3].y);
			}
        }
    }
}
