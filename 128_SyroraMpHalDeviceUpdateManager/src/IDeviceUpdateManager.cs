using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
/// Facilities for interaction with the software application in an hearing instrument identified by HIID,
/// providing functionality for utilizing, updating and maintaining services on the device
/// </summary>
public interface IDeviceUpdateManager
{
    /// <summary>
    /// Occurs when a device update error occurs.
    /// </summary>
    event EventHandler<UpdateErrorEventArgs> DeviceUpdateError;

    /// <summary>
    /// Occurs when the device update status has changed.
    /// </summary>
    event EventHandler<UpdateStatusChangedEventArgs> DeviceUpdateStatusChanged;

    /// <summary>
    /// Occurs when the device update progress has changed.
    /// </summary>
    event EventHandler<UpdateProgressChangedEventArgs> DeviceUpdateProgressChanged;

    /// <summary>
    /// Initialize the update process
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="token">Update token to authorize the connection</param>
    /// <param name="serialNumber">Value indicating the serialnumber of the hearing instrument</param>
    Task BeginUpdateSessionAsync(string mediumSessionId, string port, Guid token, string serialNumber);

    /// <summary>
    /// Apply the provided update package
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="token">Update token to continue current update session</param>
    /// <param name="updatePackage">Combined update package</param>
    Task ApplyUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage);

    /// <summary>
    /// Termininate the write session and update target connection option.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="token">Update token to continue current update session</param>
    /// <param name="targetConnectionOption">Specifies additional option</param>
    Task EndUpdateSessionAsync(string mediumSessionId, string port, Guid token, TargetConnectionOption targetConnectionOption);

    /// <summary>
    /// Start a keep alive request to extend the update session
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="token">Update token to continue current update session</param>
    Task StartKeepAliveAsync(string mediumSessionId, string port, Guid token);

    /// <summary>
    /// Stop any keep alive request
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    Task StopKeepAliveAsync(string mediumSessionId, string port);

    /// <summary>
    /// Update only the primary app in the combined package
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="token">Update token to continue current update session</param>
    /// <param name="updatePackage">Combined update package</param>
    /// <returns></returns>
    Task ApplyPrimaryUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage);

    /// <summary>
    /// Update only the maintenance app in the combined package
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="token">Update token to continue current update session</param>
    /// <param name="updatePackage">Combined update package</param>
    Task ApplyMaintenanceUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage);
}
