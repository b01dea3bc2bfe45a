// Stand-in for the engine's UnityEngine.UI.Slider: a value kept within [minValue, maxValue]
// (whole numbers if asked); a change invokes onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        public class SliderEvent : UnityEvent<float> { }

        private float min;
        private float max = 1f;
        private bool whole;
        private float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public Direction direction { get; set; }

        public float minValue
        {
            get { return min; }
            set { min = value; Set(current, true); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Set(current, true); }
        }

        public bool wholeNumbers
        {
            get { return whole; }
            set { whole = value; Set(current, true); }
        }

        public virtual float value
        {
            get { return whole ? Mathf.Round(current) : current; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, value); }
            set { this.value = Mathf.Lerp(min, max, value); }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            // Swaps a reversed range before clamping, unlike Unity, which clamps to minValue then
            // maxValue as given: with min 5 and max 1, an input of 3 gives 5 there and 3 here.
            var next = Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
            if (whole) next = Mathf.Round(next);
            if (current == next) return;
            current = next;
            if (sendCallback) onValueChanged.Invoke(next);
        }
    }
}
