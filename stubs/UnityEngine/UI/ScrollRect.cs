// Stand-in for the engine's UnityEngine.UI.ScrollRect. The scroll position is kept as a
// normalized position (0..1 per axis; vertical 1 is the top): setting it moves the content
// within the viewport by the part of the content that does not fit, updates the scrollbars and
// invokes onValueChanged. A drag moves the content by the pointer's delta. Moving one of its
// scrollbars (placed under it) scrolls it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler,
        IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 position = new Vector2(0f, 1f);

        // Serialized references, as in the engine: fields a view builder can fill and a copy
        // re-points.
        public RectTransform content;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;

        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return position; }
            set { SetPosition(value); }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { SetPosition(new Vector2(value, position.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { SetPosition(new Vector2(position.x, value)); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData == null || !IsActive()) return;
            Move(eventData.delta);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
            if (eventData == null || !IsActive()) return;
            Move(new Vector2(-eventData.scrollDelta.x, eventData.scrollDelta.y) * scrollSensitivity);
        }

        // The content moves with the pointer: dragging up (positive y) shows what lies below.
        private void Move(Vector2 delta)
        {
            var hidden = HiddenSize();
            var next = position;
            if (horizontal && hidden.x > 0f) next.x -= delta.x / hidden.x;
            if (vertical && hidden.y > 0f) next.y -= delta.y / hidden.y;
            if (movementType != MovementType.Unrestricted)
                next = new Vector2(Mathf.Clamp01(next.x), Mathf.Clamp01(next.y));
            SetPosition(next);
        }

        private RectTransform ViewRect
        {
            get { return viewport != null ? viewport : GetComponent<RectTransform>(); }
        }

        private Vector2 HiddenSize()
        {
            if (content == null || ViewRect == null) return Vector2.zero;
            return new Vector2(content.rect.width - ViewRect.rect.width, content.rect.height - ViewRect.rect.height);
        }

        // Content is laid out from the viewport's top-left: x 0 shows its left edge, y 1 its top.
        private void SetPosition(Vector2 next)
        {
            if (next == position) return;
            position = next;
            var hidden = HiddenSize();
            if (content != null)
            {
                var anchored = content.anchoredPosition;
                if (hidden.x > 0f) anchored.x = -position.x * hidden.x;
                if (hidden.y > 0f) anchored.y = (1f - position.y) * hidden.y;
                content.anchoredPosition = anchored;
            }
            if (horizontalScrollbar != null) horizontalScrollbar.Set(position.x, false);
            if (verticalScrollbar != null) verticalScrollbar.Set(position.y, false);
            onValueChanged.Invoke(position);
        }

        // A scrollbar of this scroll rect was moved.
        internal void FollowBar(Scrollbar bar, float value)
        {
            if (bar == horizontalScrollbar) horizontalNormalizedPosition = value;
            else if (bar == verticalScrollbar) verticalNormalizedPosition = value;
        }
    }
}
