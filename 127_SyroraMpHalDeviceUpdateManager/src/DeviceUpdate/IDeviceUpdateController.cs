using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;

/// <summary>  
/// Represents a controller responsible for managing device update operations.  
/// </summary>  
public interface IDeviceUpdateController
{
    /// <summary>  
    /// Begins an update session with the device.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <param name="serialNumber">The serial number of the device.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task BeginUpdateSessionAsync(Guid token, string serialNumber);

    /// <summary>  
    /// Applies an update to the device.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <param name="updatePackage">The update package to be applied.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task ApplyUpdateAsync(Guid token, CombinedUpdatePackage updatePackage);

    /// <summary>  
    /// Ends the update session with the device.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <param name="targetConnectionOption">The target connection option.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task EndUpdateSessionAsync(Guid token, TargetConnectionOption targetConnectionOption);

    /// <summary>  
    /// Starts the keep-alive mechanism for the update session.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task StartKeepAliveAsync(Guid token);

    /// <summary>  
    /// Stops the keep-alive mechanism for the update session.  
    /// </summary>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task StopKeepAliveAsync();

    /// <summary>  
    /// Applies the primary image of the device update package.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <param name="updatePackage">The update package to be applied.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task ApplyPrimaryUpdateAsync(Guid token, CombinedUpdatePackage updatePackage);

    /// <summary>  
    /// Executes the maintenance of the device update package.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <param name="updatePackage">The update package to be applied.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task ApplyMaintenanceUpdateAsync(Guid token, CombinedUpdatePackage updatePackage);
}
