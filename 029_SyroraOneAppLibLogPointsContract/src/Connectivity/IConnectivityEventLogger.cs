using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;

public interface IConnectivityEventLogger
{
    /// <summary>
    /// A null duration allows a connection event that has no measured reconnection time.
    /// </summary>
    void LogHiConnectedEvent(Side side, TimeSpan? reconnectionDuration);

    /// <summary>
    /// Side is nullable, so a lost connection can be logged without naming a side.
    /// </summary>
    void LogHiConnectionLostEvent(Side? side);

    /// <summary>
    /// Takes one status for each side plus the total duration of the process.
    /// </summary>
    void LogConnectionProcessCompletedEvent(GodzillaHiStatus leftHiStatus, GodzillaHiStatus rightHiStatus, TimeSpan duration);

    void LogDetectionProcessCompletedEvent(bool processResult, TimeSpan duration);

    /// <summary>
    /// A communication error the HAL reported for an instrument (side null when it is not known).
    /// </summary>
    void LogHiCommunicationErrorEvent(Side? side, string? errorId, string? infoMessage, bool isRecoverable);
}
