using System;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Provides data for the device update events.
/// </summary>
public abstract class DeviceUpdateEventArgs : EventArgs
{
    /// <summary>
    ///     Gets the medium session identifier.
    /// </summary>
    /// <value>The medium session identifier.</value>
    public string MediumSessionId { get; }

    /// <summary>
    ///     Gets the port used for the communication.
    /// </summary>
    /// <value>The port.</value>
    public string Port { get; }

    /// <summary>
    ///     Gets the current update token.
    /// </summary>
    /// <value>The update token.</value>
    public string UpdateToken { get; }

    /// <summary>
    ///     Gets the name of the current update state.
    /// </summary>
    /// <value>The name of the update state.</value>
    public DeviceUpdateStateName UpdateStateName { get; }

    /// <summary>
    ///     Gets the time when the current update state was entered.
    /// </summary>
    /// <value>The time when the current update state was entered.</value>
    public DateTime UpdateStateEntryTime { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="DeviceUpdateEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="updateToken">The update token.</param>
    /// <param name="updateStateName">The name of the update state.</param>
    /// <param name="updateStateEntryTime">The time when the current update state was entered.</param>
    protected DeviceUpdateEventArgs(string mediumSessionId, string port, string updateToken,
        DeviceUpdateStateName updateStateName, DateTime updateStateEntryTime)
    {
        // All properties are get-only and set once here, so every event carries a snapshot of the
        // session at the moment it was raised.
        MediumSessionId = mediumSessionId;
        Port = port;
        // The token travels as a string here, while the manager methods take a Guid, so it has to
        // be compared as text.
        UpdateToken = updateToken;
        // State name and entry time describe the state that was current when the event was raised,
        // not necessarily the state the error or change ended in.
        UpdateStateName = updateStateName;
        // The time is stored as given, with no conversion between local and universal time.
        UpdateStateEntryTime = updateStateEntryTime;
    }
}

/// <summary>
///     Provides data for the device update error events.
/// </summary>
public class UpdateErrorEventArgs : DeviceUpdateEventArgs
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
    ///     Gets the error details.
    /// </summary>
    /// <value>The error details.</value>
    public string ErrorDetails { get; }

    /// <summary>
    ///     Gets the recoverable flag.
    /// </summary>
    /// <value>The flag indicating if the device update manager has to be reset.</value>
    public bool? Recoverable { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="UpdateErrorEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="errorId">The error identifier.</param>
    /// <param name="infoMessage">The info message.</param>
    /// <param name="errorDetails">The error details.</param>
    /// <param name="recoverable">
    ///     If <c>true</c>, the device update manager has to be reset
    ///     Otherwise it is possible to retry the failed operation
    /// </param>
    /// <param name="updateToken">The update token.</param>
    /// <param name="updateStateName">The name of the update state.</param>
    /// <param name="updateStateEntryTime">The time when the current update state was entered.</param>
    public UpdateErrorEventArgs(string mediumSessionId, string port, string errorId, string infoMessage,
        string errorDetails, bool? recoverable,
        string updateToken, DeviceUpdateStateName updateStateName, DateTime updateStateEntryTime) : base(mediumSessionId,
        port, updateToken, updateStateName, updateStateEntryTime)
    {
        // Recoverable is nullable; null means the sender gave no indication either way, so
        // handlers should treat it as neither reset nor retry.
        ErrorId = errorId;
        InfoMessage = infoMessage;
        // Per the parameter comment, true means the manager has to be reset and false means the
        // failed operation can be retried, which is the opposite of what the property name
        // suggests.
        Recoverable = recoverable;
        // Assigned after Recoverable, unlike the parameter order; the order has no effect because
        // each assignment is independent.
        ErrorDetails = errorDetails;
    }
}

/// <summary>
///     Provides data for the device update status changed event.
/// </summary>
public class UpdateStatusChangedEventArgs : DeviceUpdateEventArgs
{
    /// <summary>
    ///     Gets the device update status.
    /// </summary>
    /// <value>The device update status.</value>
    public DeviceUpdateStatus Status { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="UpdateStatusChangedEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="status">The device update status.</param>
    /// <param name="updateToken">The update token.</param>
    /// <param name="updateStateName">The name of the update state.</param>
    /// <param name="updateStateEntryTime">The time when the current update state was entered.</param>
    public UpdateStatusChangedEventArgs(string mediumSessionId, string port, DeviceUpdateStatus status,
        string updateToken, DeviceUpdateStateName updateStateName, DateTime updateStateEntryTime) : base(mediumSessionId,
        port, updateToken, updateStateName, updateStateEntryTime)
    {
        // The status enum starts at Initial = 0, so an uninitialised status value reads as Initial
        // rather than as a distinct "unset" value.
        Status = status;
    }
}

/// <summary>
///     Provides data for the device update progress changed event.
/// </summary>
public class UpdateProgressChangedEventArgs : DeviceUpdateEventArgs
{
    /// <summary>
    ///     Gets the update progress.
    /// </summary>
    /// <value>The update progress.</value>
    public UpdateProgress Progress { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="UpdateProgressChangedEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="progress">The update progress.</param>
    /// <param name="updateToken">The update token.</param>
    /// <param name="updateStateName">The name of the update state.</param>
    /// <param name="updateStateEntryTime">The time when the current update state was entered.</param>
    public UpdateProgressChangedEventArgs(string mediumSessionId, string port, UpdateProgress progress,
        string updateToken, DeviceUpdateStateName updateStateName, DateTime updateStateEntryTime) : base(mediumSessionId,
        port, updateToken, updateStateName, updateStateEntryTime)
    {
        // Progress may be null because nothing here checks it, so handlers should guard before
        // reading steps.
        Progress = progress;
    }
}
