/*
 * Defines the pin entry contract: a caller passes the required digits, a message and a callback
 * taking a bool for whether a valid pin was entered, and IsShowingKeypad reports an open keypad.
 */
using System.Collections.Generic;
using System;

namespace SRDebugger.Services
{
    public delegate void PinEntryCompleteCallback(bool validPinEntered);

    public interface IPinEntryService
    {
        bool IsShowingKeypad { get; }
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool allowCancel = true);
        
        [Obsolete("blockInput param is deprecated (and ignored), please use overload without it.")]
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool blockInput, bool allowCancel);
    }
}
