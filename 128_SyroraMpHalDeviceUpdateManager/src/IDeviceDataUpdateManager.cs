using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
/// Facilities for interaction with the software application in an hearing instrument identified by HIID,
/// providing functionality for utilizing, updating and maintaining services on the device
/// </summary>
public interface IDeviceDataUpdateManager
{
    /// <summary>
    /// Occurs when a device data update error occurs.
    /// </summary>
    event EventHandler<DeviceDataUpdateErrorEventArgs> DeviceDataUpdateError;

    /// <summary>
    /// Occurs when the device data update status has changed.
    /// </summary>
    event EventHandler<DeviceDataUpdateStatusChangedEventArgs> DeviceDataUpdateStatusChanged;

    /// <summary>
    /// Apply the provided device data update package to a connected hearing instrument.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="updateToken">A unique key string which will allow acces to do an update in the firmware library.</param>
    /// <param name="package">The device data update package with the file content.</param>
    /// <param name="packageCategory">The package category of the file content.</param>
    Task ApplyDeviceDataUpdatePackageAsync(string mediumSessionId, string port, Guid updateToken,
        DeviceDataUpdatePackage package, PackageCategory packageCategory);

    /// <summary>
    /// Request an id of the encryption key currently beeing used on the device.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <returns></returns>
    Task<int> GetKeyIdAsync(string mediumSessionId, string port);

    /// <summary>
    /// Get the current device data update package in form of a dictionary with persistent id as key.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <param name="packageCategory">The package category of the file content.</param>
    /// <returns></returns>
    Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(string mediumSessionId, string port, PackageCategory packageCategory);

    /// <summary>
    /// Get the current status of the device data updating process.
    /// </summary>
    /// <param name="mediumSessionId">The medium session identifier.</param>
    /// <param name="port">The port used for the communication.</param>
    /// <returns></returns>
    Task<DeviceDataStatus> GetDeviceDataUpdateStatusAsync(string mediumSessionId, string port);
}
