namespace Syrora.MpHal.FeedbackPathAnalyzerManager;

/// <summary>
/// Provides information about received events.
/// </summary>
public class SessionInfoEventEventArgs : EventArgs
{
    /// <summary>
    /// Gets the session identifier.
    /// </summary>
    public string SessionId { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SessionInfoEventEventArgs"/> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    public SessionInfoEventEventArgs(string sessionId)
    {
        // No null check: a null session identifier is stored as is, so handlers must not assume it
        // is set.
        SessionId = sessionId;
    }
}

/// <summary>
/// Provides information about received Feedback path status changed event.
/// </summary>
public class FeedbackPathStatusChangedEventArgs : SessionInfoEventEventArgs
{
    /// <summary>
    /// Gets the status.
    /// </summary>
    public MeasurementStatus Status { get; }

    /// <summary>
    /// Gets the remaining time in seconds.
    /// </summary>
    public int RemainingTime { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="FeedbackPathStatusChangedEventArgs"/> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="status">The status.</param>
    /// <param name="remainingTime">The remaining time in seconds.</param>
    public FeedbackPathStatusChangedEventArgs(string sessionId, MeasurementStatus status, int remainingTime)
        : base(sessionId)
    {
        // Status and remaining time are stored unchecked; a negative or zero remaining time is
        // passed through to handlers unchanged.
        Status = status;
        RemainingTime = remainingTime;
    }
}

/// <summary>
/// Provides information about received feedback path measured event.
/// </summary>
public class FeedbackPathMeasuredEventArgs : SessionInfoEventEventArgs
{
    /// <summary>
    /// Gets the port.
    /// </summary>
    public string Port { get; }

    /// <summary>
    /// Gets the measurement result.
    /// </summary>
    public MeasurementResult Result { get; }

    /// <summary>
    /// Gets the remaining time in seconds.
    /// </summary>
    public int RemainingTime { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="FeedbackPathMeasuredEventArgs" /> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port.</param>
    /// <param name="result">The measurement result.</param>
    /// <param name="remainingTime">The remaining time in seconds.</param>
    public FeedbackPathMeasuredEventArgs(string sessionId, string port, MeasurementResult result, int remainingTime)
        : base(sessionId)
    {
        // Port identifies which device's settings this result belongs to, matching the Port given
        // in AnalyzerSettings at start.
        Port = port;
        Result = result;
        // Intermediate results arrive with FinalResult false, so the remaining time lets clients
        // track progress until the final result.
        RemainingTime = remainingTime;
    }
}
