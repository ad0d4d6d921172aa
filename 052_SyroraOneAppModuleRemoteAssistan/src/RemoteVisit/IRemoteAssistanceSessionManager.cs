/*
 * Opens and closes a remote assistance session. StartSession returns an observable OperationResult
 * that carries either a SessionError or Unit. The SessionError values cover both start failures
 * and teardown failures.
 */
using System;
using System.Reactive;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;

public interface IRemoteAssistanceSessionManager
{
    IObservable<OperationResult<SessionError, Unit>> StartSession();

    void CloseSession();
}

public enum SessionError
{
    /// <summary>
    /// Numbering starts at 1, so default(SessionError), 0, matches no member. Later members count
    /// on from there, up to Unknown at 16.
    /// </summary>
    MismatchHcpHasGreaterVersion = 1,
    MismatchEuHasGreaterVersion,
    NegotiationFailed,
    ConnectionFailed,
    TokenNotAvailable,
    PackagesNotAvailable,
    VonageNotInitialized,
    InternetUnavailable,
    CcsUnavailable,
    StopAudioFocusInterruptionFailed,
    CleanVonageFailed,
    DisconnectFromCloudFailed,
    StopRemoteHalFailed,
    CloseChannelsFailed,
    StopPrepareAudioSettingsForVonageFailed,
    Unknown
}
