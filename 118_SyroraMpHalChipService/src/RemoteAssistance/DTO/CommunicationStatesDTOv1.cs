using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Flag values are powers of two, so states combine; for example Busy plus FlushPending is 258.
    /// </summary>
    [Flags]
    public enum CommunicationStatesDTOv1
    {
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
        FlushFailed = 2048
    }
}
