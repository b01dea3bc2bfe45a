// Stand-in for the engine's UnityEngine.UI.Dropdown: a list of options and the chosen index;
// the caption text shows the chosen option. The pop-up list is never shown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> optionList = new List<OptionData>();
        private int current;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        // A serialized reference, as in the engine: a field a view builder can fill.
        public Text captionText;

        public List<OptionData> options
        {
            get { return optionList; }
            set { optionList = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public int value
        {
            get { return current; }
            set
            {
                var next = Mathf.Clamp(value, 0, Mathf.Max(0, optionList.Count - 1));
                if (next == current) return;
                current = next;
                RefreshShownValue();
                onValueChanged.Invoke(current);
            }
        }

        public void AddOptions(List<OptionData> added)
        {
            optionList.AddRange(added);
            RefreshShownValue();
        }

        public void AddOptions(List<string> added)
        {
            foreach (var text in added) optionList.Add(new OptionData(text));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            optionList.Clear();
            current = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Show and Hide both do nothing here, while in Unity Show opens the option list and Hide
        /// closes it.
        /// </summary>
        public void Show() { }

        public void Hide() { }

        public void RefreshShownValue()
        {
            var shown = current < optionList.Count ? optionList[current] : null;
            if (captionText != null) captionText.text = shown == null ? "" : shown.text ?? "";
        }
    }
}
