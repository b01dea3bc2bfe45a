using System;
using SRDebugger.Internal;

namespace SRDebugger.Services
{
    /// <summary>
    /// Keeps track of options pinned to the on-screen overlay and of whether the profiler is
    /// pinned.
    /// </summary>
    public interface IPinnedUIService
    {
        /// <summary>
        /// The bool argument gives the option's new pin state.
        /// </summary>
        event Action<OptionDefinition, bool> OptionPinStateChanged;

        bool IsProfilerPinned { get; set; }

        /// <summary>
        /// Add an option to be pinned.
        /// </summary>
        /// <param name="order">Order to insert, or -1 to append</param>
        void Pin(OptionDefinition option, int order = -1);

        /// <summary>
        /// Reverses Pin for a single option.
        /// </summary>
        void Unpin(OptionDefinition option);

        void UnpinAll();

        bool HasPinned(OptionDefinition option);
    }
}
