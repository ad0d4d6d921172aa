using System;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Provides data for the device data update events.
/// </summary>
public abstract class DeviceDataUpdateEventArgs : EventArgs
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
    ///     Initializes a new instance of the <see cref="DeviceDataUpdateEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    protected DeviceDataUpdateEventArgs(string mediumSessionId, string port)
    {
        // Stored as given; null or empty identifiers are not rejected, so handlers should not
        // assume a value is present.
        MediumSessionId = mediumSessionId;
        // Port and session identifier together tell handlers which connected instrument raised the
        // event.
        Port = port;
    }
}

/// <summary>
///     Provides data for the device data update status changed event.
/// </summary>
public class DeviceDataUpdateStatusChangedEventArgs : DeviceDataUpdateEventArgs
{
    /// <summary>
    ///     Gets the status.
    /// </summary>
    /// <value>The status.</value>
    public DeviceDataUpdateStatus Status { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="DeviceDataUpdateStatusChangedEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="status">The status.</param>
    public DeviceDataUpdateStatusChangedEventArgs(string mediumSessionId, string port, DeviceDataUpdateStatus status) :
        base(mediumSessionId, port)
    {
        // The status is fixed at construction; each change is reported with a new instance rather
        // than by updating an existing one.
        Status = status;
    }
}

/// <summary>
///     Provides data for the device data update error event.
/// </summary>
public class DeviceDataUpdateErrorEventArgs : DeviceDataUpdateEventArgs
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
    ///     Initializes a new instance of the <see cref="DeviceDataUpdateErrorEventArgs" /> class.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="errorId">The error identifier.</param>
    /// <param name="infoMessage">The info message.</param>
    public DeviceDataUpdateErrorEventArgs(string mediumSessionId, string port, string errorId, string infoMessage) :
        base(mediumSessionId, port)
    {
        // Error identifier and message are plain strings with no validation, so their format
        // depends on whoever raises the event.
        ErrorId = errorId;
        // An empty message is accepted as it stands; handlers should not rely on it for anything
        // beyond display.
        InfoMessage = infoMessage;
    }
}
