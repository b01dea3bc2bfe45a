// Stand-in for the engine's UnityEngine.UI layout groups (horizontal, vertical, grid). Once a
// frame (LateUpdate) an enabled group places its active children from its top-left corner,
// after the padding, one after another with the spacing between; a child's size is its
// LayoutElement's preferred size when set, else its own rect size. The total is the group's
// preferred size, which a ContentSizeFitter on the same object applies.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        public Vector2 preferredSize { get; protected set; }

        protected List<RectTransform> LaidOutChildren()
        {
            var result = new List<RectTransform>();
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf) continue;
                var element = child.GetComponent<LayoutElement>();
                if (element != null && element.enabled && element.ignoreLayout) continue;
                result.Add(child);
            }
            return result;
        }

        protected static Vector2 SizeOf(RectTransform child)
        {
            var size = child.rect.size;
            var element = child.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                if (element.preferredWidth >= 0f) size.x = element.preferredWidth;
                if (element.preferredHeight >= 0f) size.y = element.preferredHeight;
            }
            return size;
        }

        // Puts a child's top-left corner at (x, -y) from the group's top-left corner.
        protected static void Place(RectTransform child, float x, float y, Vector2 size)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(x + size.x * child.pivot.x, -y - size.y * (1f - child.pivot.y));
        }

        public abstract void SetLayout();

        private void LateUpdate()
        {
            SetLayout();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;

        protected void Arrange(bool alongX)
        {
            var along = (float)(alongX ? padding.left : padding.top);
            var across = 0f;
            var children = LaidOutChildren();
            for (var i = 0; i < children.Count; i++)
            {
                var size = SizeOf(children[i]);
                if (i > 0) along += spacing;
                if (alongX) Place(children[i], along, padding.top, size);
                else Place(children[i], padding.left, along, size);
                along += alongX ? size.x : size.y;
                across = Mathf.Max(across, alongX ? size.y : size.x);
            }
            along += alongX ? padding.right : padding.bottom;
            preferredSize = alongX
                ? new Vector2(along, across + padding.vertical)
                : new Vector2(across + padding.horizontal, along);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayout()
        {
            Arrange(true);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayout()
        {
            Arrange(false);
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        // Rows fill left to right; the column count is fixed, or follows the rows when the row
        // count is fixed, or is whatever fits the group's width.
        public override void SetLayout()
        {
            var children = LaidOutChildren();
            var columns = ColumnCount(children.Count);
            for (var i = 0; i < children.Count; i++)
            {
                var x = padding.left + (i % columns) * (cellSize.x + spacing.x);
                var y = padding.top + (i / columns) * (cellSize.y + spacing.y);
                Place(children[i], x, y, cellSize);
            }
            var rows = children.Count == 0 ? 0 : (children.Count + columns - 1) / columns;
            preferredSize = new Vector2(
                padding.horizontal + columns * cellSize.x + Mathf.Max(0, columns - 1) * spacing.x,
                padding.vertical + rows * cellSize.y + Mathf.Max(0, rows - 1) * spacing.y);
        }

        private int ColumnCount(int count)
        {
            if (constraint == Constraint.FixedColumnCount) return Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount)
                return Mathf.Max(1, (count + Mathf.Max(1, constraintCount) - 1) / Mathf.Max(1, constraintCount));
            var width = GetComponent<RectTransform>().rect.width - padding.horizontal;
            return Mathf.Max(1, Mathf.FloorToInt((width + spacing.x) / (cellSize.x + spacing.x)));
        }
    }
}
