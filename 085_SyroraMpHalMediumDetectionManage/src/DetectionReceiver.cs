/*
 * Defines the event-argument types raised during medium detection and upgrade: a generic
 * single-value wrapper, an availability change, and an abstract SessionEventArgs base from which
 * the detection error, detection status, detection result, upgrade error and upgrade status
 * arguments derive. Each type stores its constructor arguments unchanged and cannot be altered
 * afterwards.
 */
using System;

namespace Syrora.MpHal.MediumDetectionManager;

public class EventArgs<T> : EventArgs
{
    public EventArgs(T value)
    {
        Value = value;
    }

    /// <summary>
    /// The setter is private and only the constructor assigns it, so Value is fixed once the object
    /// exists.
    /// </summary>
    public T Value { get; private set;}
}

/// <summary>
/// Carries its own SessionId but derives from EventArgs, not SessionEventArgs, so code that matches
/// on that base won't treat it as a session event.
/// </summary>
public class MediumAvailabilityChangedEventArgs : EventArgs
{
    public string SessionId { get; }
    public ProgrammingMedium Medium { get; }

    public MediumAvailabilityChangedEventArgs(string sessionId, ProgrammingMedium medium)
    {
        SessionId = sessionId;
        Medium = medium;
    }
}

/// <summary>
/// Abstract base for per-session events; only the derived argument types are ever instantiated.
/// </summary>
public abstract class SessionEventArgs : EventArgs
{
    public string SessionId { get; }

    protected SessionEventArgs(string sessionId)
    {
        SessionId = sessionId;
    }
}

public class MediumDetectErrorEventArgs : SessionEventArgs
{
    public string ErrorId { get; }
    public string Message { get; }

    public MediumDetectErrorEventArgs(string sessionId, string errorId, string message) : base(sessionId)
    {
        ErrorId = errorId;
        Message = message;
    }
}

public class MediumDetectStatusChangedEventArgs : SessionEventArgs
{
    public MediumDetectStatus Status { get; }

    public MediumDetectStatusChangedEventArgs(string sessionId, MediumDetectStatus status) : base(sessionId)
    {
        Status = status;
    }
}

public class MediumDetectedEventArgs : SessionEventArgs
{
    public ProgrammingMedium ProgrammingMedium { get; }

    public MediumDetectedEventArgs(string sessionId, ProgrammingMedium programmingMedium) : base(sessionId)
    {
        ProgrammingMedium = programmingMedium;
    }
}

public class UpgradeErrorEventArgs : SessionEventArgs
{
    public string ErrorId { get; }
    public string InfoMessage { get; }

    public UpgradeErrorEventArgs(string sessionId, string errorId, string infoMessage) : base(sessionId)
    {
        ErrorId = errorId;
        InfoMessage = infoMessage;
    }
}

public class UpgradeStatusChangedEventArgs : SessionEventArgs
{
    public UpgradeStatus Status { get; }
    /// <summary>
    /// Progress is stored exactly as given; no range is checked here.
    /// </summary>
    public int Progress { get; }

    public UpgradeStatusChangedEventArgs(string sessionId, UpgradeStatus status, int progress) : base(sessionId)
    {
        Status = status;
        Progress = progress;
    }
}
