// Stand-in for the engine's UnityEngine.UI.InputField: the typed text (cut to characterLimit),
// shown through its text component; a change invokes onValueChanged, the end of an edit
// (the `type` command) onEndEdit.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        private string value = "";
        private int limit;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        // A serialized reference, as in the engine: a field a view builder can fill.
        public Text textComponent;
        public Graphic placeholder { get; set; }
        public bool isFocused { get; private set; }

        public string text
        {
            get { return value; }
            set { SetText(value, true); }
        }

        public int characterLimit
        {
            get { return limit; }
            set { limit = Mathf.Max(0, value); SetText(this.value, true); }
        }

        public void ActivateInputField()
        {
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }

        // What the `type` command does: the text as typed, then the end of the edit.
        internal void Type(string typed)
        {
            ActivateInputField();
            SetText(typed, true);
            DeactivateInputField();
            onEndEdit.Invoke(value);
        }

        private void SetText(string input, bool sendCallback)
        {
            var next = input ?? "";
            if (limit > 0 && next.Length > limit) next = next.Substring(0, limit);
            if (next == value) return;
            value = next;
            if (textComponent != null) textComponent.text = next;
            if (placeholder != null) placeholder.enabled = next.Length == 0;
            if (sendCallback) onValueChanged.Invoke(next);
        }
    }
}
