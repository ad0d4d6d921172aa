using System;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Turns the queue, audible-settings and flush states into the communication states reported to
/// the chip callbacks.
/// </summary>
internal static class StateConverter
{
    /// <summary>
    /// Only the parts that changed are reported: Busy or Ready when the queue state changed, and the
    /// background operation state when that changed.
    /// </summary>
    public static CommunicationStates ToCommunicationStateFromQueueState(bool isBusy, BackgroundOperationState backgroundOperationState, bool backgroundQueueStateChanged, bool queueStateChanged)
    {
        var states = CommunicationStates.None;
        if (queueStateChanged)
        {
            states |= isBusy ? CommunicationStates.Busy : CommunicationStates.Ready;
        }

        if (backgroundQueueStateChanged)
        {
            states |= backgroundOperationState switch
            {
                BackgroundOperationState.Pending => CommunicationStates.BackgroundOperationPending,
                BackgroundOperationState.InProgress => CommunicationStates.BackgroundOperationStarted,
                BackgroundOperationState.Completed => CommunicationStates.BackgroundOperationCompleted,
                BackgroundOperationState.Stopped => CommunicationStates.BackgroundOperationStopped,
                _ => CommunicationStates.None,
            };
        }

        return states;
    }

    public static CommunicationStates ToCommunicationStateFromAudibleSettingsState(this AudibleSettingsUpdateState state) => state switch
    {
        AudibleSettingsUpdateState.Started => CommunicationStates.AudibleSettingsUpdateStarted,
        AudibleSettingsUpdateState.Completed => CommunicationStates.AudibleSettingsUpdateCompleted,
        _ => CommunicationStates.None,
    };

    public static CommunicationStates ToCommunicationStateFromFlushState(this FlushState state) => state switch
    {
        FlushState.Pending => CommunicationStates.FlushPending,
        FlushState.Started => CommunicationStates.FlushStarted,
        FlushState.Completed => CommunicationStates.FlushCompleted,
        FlushState.Failed => CommunicationStates.FlushFailed,
        _ => CommunicationStates.None,
    };
}
