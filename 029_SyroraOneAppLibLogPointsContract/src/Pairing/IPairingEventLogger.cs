/*
 * Contract for logging a pairing session's start, resumption and completion. Completion reports a
 * separate GodzillaHiStatus for the left and right sides.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing;

public interface IPairingEventLogger
{
    void LogPairingSessionStartedEvent();

    void LogPairingSessionResumedEvent();

    void LogPairingSessionCompletedEvent(GodzillaHiStatus leftHiStatus, GodzillaHiStatus rightHiStatus);
}
