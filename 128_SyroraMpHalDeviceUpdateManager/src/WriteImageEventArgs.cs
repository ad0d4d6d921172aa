using System;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Provides data for new write image session events.
/// </summary>
public class ConnectionInfoEventArgs : EventArgs
{
    /// <summary>
    ///     Gets the session identifier.
    /// </summary>
    /// <value>The session identifier.</value>
    public string SessionId { get; }

    /// <summary>
    ///     Gets the port used for the communication.
    /// </summary>
    /// <value>The port.</value>
    public string Port { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="ConnectionInfoEventArgs" /> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    protected ConnectionInfoEventArgs(string sessionId, string port)
    {
        // The constructor is protected, so only the derived write image event args can be created
        // even though the class is not abstract.
        SessionId = sessionId;
        // These args name the identifier SessionId, not MediumSessionId as the update event args
        // do, but it holds the same kind of session identifier.
        Port = port;
    }
}

/// <summary>
///     Provides data for the error events when writing image.
/// </summary>
public class WriteImageErrorEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    ///     Gets the error identifier.
    /// </summary>
    /// <value>The error identifier.</value>
    public string ErrorId { get; }

    /// <summary>
    ///     Gets the info message.
    /// </summary>
    /// <value>The info message.</value>
    public string InfoMessage { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="WriteImageErrorEventArgs" /> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="errorId">The error identifier.</param>
    /// <param name="infoMessage">The info message.</param>
    public WriteImageErrorEventArgs(string sessionId, string port, string errorId, string infoMessage) : base(sessionId,
        port)
    {
        // No state name or token is carried here, unlike the firmware update error args; only the
        // session, port and error text reach handlers.
        ErrorId = errorId;
        InfoMessage = infoMessage;
    }
}

/// <summary>
///     Provides data for the write image status changed event.
/// </summary>
public class WriteImageStatusChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    ///     Gets the status.
    /// </summary>
    /// <value>The status.</value>
    public UpdateStatus Status { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="WriteImageStatusChangedEventArgs" /> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="status">The status.</param>
    public WriteImageStatusChangedEventArgs(string sessionId, string port, UpdateStatus status) : base(sessionId, port)
    {
        // Uses UpdateStatus with Started = 0, so a default value reads as Started.
        Status = status;
    }
}

/// <summary>
///     Provides data for the write image progress changed event.
/// </summary>
public class WriteImageProgressChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    ///     Gets the progress percentage.
    /// </summary>
    /// <value>The progress percentage.</value>
    public int Progress { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="WriteImageProgressChangedEventArgs" /> class.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="progress">The progress.</param>
    public WriteImageProgressChangedEventArgs(string sessionId, string port, int progress) : base(sessionId, port)
    {
        // Progress is a plain percentage, unlike the step-based UpdateProgress of firmware
        // updates; nothing limits it to the range 0 to 100.
        Progress = progress;
    }
}
