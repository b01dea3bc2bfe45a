// Stand-in for the engine's UnityEngine.UI.Scrollbar: a position in [0, 1] and a handle size;
// a change moves the ScrollRect above it that uses it, then invokes onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        public class ScrollEvent : UnityEvent<float> { }

        private float current;
        private float handleSize = 0.2f;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public Direction direction { get; set; }

        public float value
        {
            get { return current; }
            set { Set(value, true); }
        }

        public float size
        {
            get { return handleSize; }
            set { handleSize = Mathf.Clamp01(value); }
        }

        internal void Set(float input, bool sendCallback)
        {
            var next = Mathf.Clamp01(input);
            if (current == next) return;
            current = next;
            if (!sendCallback) return;
            var owner = GetComponentInParent<ScrollRect>();
            if (owner != null) owner.FollowBar(this, next);
            onValueChanged.Invoke(next);
        }
    }
}
