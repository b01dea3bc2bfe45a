// Stand-in for UniRx.UnityUIComponentExtensions: uGUI controls' events as streams, and streams
// written into Text and Selectable.
using System;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        // The value streams give the current value first, then each change.
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
            => Observable.Defer(() => Observable.StartWith(toggle.onValueChanged.AsObservable(), toggle.isOn));

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
            => Observable.Defer(() => Observable.StartWith(slider.onValueChanged.AsObservable(), slider.value));

        public static IObservable<float> OnValueChangedAsObservable(this Scrollbar scrollbar)
            => Observable.Defer(() => Observable.StartWith(scrollbar.onValueChanged.AsObservable(), scrollbar.value));

        /// <summary>
        /// Gives no current position on subscribe here, whereas UniRx's version first gives the
        /// ScrollRect's normalizedPosition.
        /// </summary>
        public static IObservable<UnityEngine.Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect)
            => scrollRect.onValueChanged.AsObservable();

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
            => Observable.Defer(() => Observable.StartWith(inputField.onValueChanged.AsObservable(), inputField.text));

        // The engine's older name for the same event.
        public static IObservable<string> OnValueChangeAsObservable(this InputField inputField)
            => inputField.onValueChanged.AsObservable();

        public static IObservable<string> OnEndEditAsObservable(this InputField inputField) => inputField.onEndEdit.AsObservable();

        public static IDisposable SubscribeToText(this IObservable<string> source, Text text)
            => source.Subscribe(x => text.text = x);

        /// <summary>
        /// A null item writes an empty string here, whereas UniRx calls ToString on it and fails.
        /// </summary>
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
            => source.Subscribe(x => text.text = x == null ? "" : x.ToString());

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector)
            => source.Subscribe(x => text.text = selector(x));

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable)
            => source.Subscribe(x => selectable.interactable = x);
    }
}
