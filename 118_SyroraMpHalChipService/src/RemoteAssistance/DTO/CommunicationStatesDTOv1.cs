/*
 * Bit flags for communication states. None (0) means no flag is set, and each other member
 * occupies its own bit, from 1 up to 16777216.
 */
using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    [Flags]
    public enum CommunicationStatesDTOv1
    {
        /// <summary>
        /// Because every value is a distinct power of two, states combine with bitwise OR; for
        /// example, Awake | Connected is 8192 + 2097152 = 2105344, and HasFlag can test each part
        /// separately.
        /// </summary>
        None = 0,
        Ready = 1,
        Busy = 2,
        AudibleSettingsUpdateStarted = 4,
        AudibleSettingsUpdateCompleted = 8,
        BackgroundOperationPending = 16,
        BackgroundOperationStarted = 32,
        BackgroundOperationStopped = 64,
        BackgroundOperationCompleted = 128,
        FlushPending = 256,
        FlushStarted = 512,
        FlushCompleted = 1024,
        FlushFailed = 2048,
        Unavailable = 4096,
        Awake = 8192,
        Active = 16384,
        StickyLink = 32768,
        StickyLinkInternal = 65536,
        Connectable = 131072,
        TreatmentApp = 262144,
        WakeUpAllowed = 524288,
        WakeUpRequested = 1048576,
        Connected = 2097152,
        ConnectedDown = 4194304,
        ConnectedHighPower = 8388608,
        Disconnected = 16777216,
    }
}
