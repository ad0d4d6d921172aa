/*
 * Carries the session, port and status of one status change; each value is set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Syrora.MpHal.InSituAudiometryManager;

public class InSituStatusChangedEventArgs : EventArgs
{
    public string SessionId { get; }
    public string Port { get; }
    public MeasurementStatus Status { get; }

    public InSituStatusChangedEventArgs(string sessionId, string port, MeasurementStatus status)
    {
        SessionId = sessionId;
        Port = port;
        Status = status;
    }
}
