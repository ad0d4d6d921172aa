/*
 * Contract for logging a remote assistance visit: start and end, HI connection and upload status
 * for each side, entering in-situ, and microphone or camera switches. Side tells which side each
 * status applies to.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance;

public interface IRemoteAssistanceEventLogger
{
    void LogVisitStartedEvent();

    void LogVisitEndedEvent(EndedBy endedBy);

    void LogRemoteVisitHiConnectionStatusEvent(HiConnectionStatus hiConnectionStatus, Side side);

    void LogRemoteVisitHiUploadStatusEvent(HiUploadStatus hiUploadStatus, Side side);

    void LogInSituEnteredEvent();

    void LogVisitAudioVideoSwitchEvent(AudioVideoButton button, bool isTurnedOn);
}
