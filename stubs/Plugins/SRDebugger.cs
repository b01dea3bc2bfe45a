// Stand-in for the missing part of SRDebugger and SRF (the in-game debug panel): the enums, value
// types and ring buffer the project's own SRDebugger interfaces name, the SRDebug.Instance service
// (the panel is never drawn; it only keeps whether it is open) and SRDebugger.Settings.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SRDebugger
{
    public enum DefaultTabs { SystemInformation = 0, Options = 1, Console = 2, Profiler = 3, BugReporter = 4 }

    public enum PinAlignment { TopLeft = 1, TopRight = 2, BottomLeft = 3, BottomRight = 4, CenterLeft = 5, CenterRight = 6, TopCenter = 7, BottomCenter = 8 }

    public enum ConsoleAlignment { Top, Bottom }

    public class InfoEntry
    {
        public string Title { get; set; }
        public object Value { get; set; }
        public bool IsPrivate { get; set; }

        public static InfoEntry Create(string name, object value, bool isPrivate = false) =>
            new InfoEntry { Title = name, Value = value, IsPrivate = isPrivate };
    }

    // A fixed-size ring buffer: once full, each new item drops the oldest. (SRF's; here, because
    // the project's IProfilerService names it from SRDebugger.Services with no using.)
    public class CircularBuffer<T> : IEnumerable<T>
    {
        readonly T[] items;
        int start, count;

        public CircularBuffer(int capacity) { items = new T[capacity]; }

        public int Capacity => items.Length;
        public int Count => count;
        public T this[int index] => items[(start + index) % items.Length];

        public void PushBack(T item)
        {
            if (items.Length == 0) return;
            if (count < items.Length) items[(start + count++) % items.Length] = item;
            else
            {
                items[start] = item;
                start = (start + 1) % items.Length;
            }
        }

        public void Clear() => start = count = 0;

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IDebugService
    {
        bool IsDebugPanelVisible { get; }
        void ShowDebugPanel(bool requireEntryCode = true);
        void HideDebugPanel();
    }

    public sealed class Settings
    {
        public static Settings Instance { get; } = new Settings();

        public bool IsEnabled { get; set; } = true;
        public bool AutoLoad { get; set; } = true;
    }
}

namespace SRDebugger.Internal
{
    public class OptionDefinition
    {
        public OptionDefinition(string name, string category, int sortPriority)
        {
            Name = name;
            Category = category;
            SortPriority = sortPriority;
        }

        public string Name { get; }
        public string Category { get; }
        public int SortPriority { get; }
    }
}

// SROptions.cs imports SRF; nothing else of it is needed.
namespace SRF { internal static class ImportMarker { } }

public static class SRDebug
{
    public static SRDebugger.IDebugService Instance { get; } = new DebugPanel();

    sealed class DebugPanel : SRDebugger.IDebugService
    {
        public bool IsDebugPanelVisible { get; private set; }
        public void ShowDebugPanel(bool requireEntryCode = true) => IsDebugPanelVisible = SRDebugger.Settings.Instance.IsEnabled;
        public void HideDebugPanel() => IsDebugPanelVisible = false;
    }
}
