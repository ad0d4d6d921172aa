using System.Runtime.InteropServices;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate;

/// <summary>  
/// Represents a controller for performing device data updates.  
/// </summary>  
public interface IDeviceDataUpdateController
{
    /// <summary>  
    /// Asynchronously applies a data update package to the device.  
    /// </summary>  
    /// <param name="updateToken">The token associated with the update operation.</param>  
    /// <param name="updatePackage">The data update package to apply.</param>  
    /// <param name="packageCategory">The category of the package.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task ApplyDeviceDataUpdatePackageAsync(Guid updateToken, DeviceDataUpdatePackage updatePackage, PackageCategory packageCategory);

    /// <summary>  
    /// Asynchronously retrieves the key ID from the device.  
    /// </summary>  
    /// <returns>A task representing the asynchronous operation. The task result contains the key ID.</returns>  
    Task<int> GetKeyIdAsync();

    /// <summary>  
    /// Gets a controller with a specified event callback handler.  
    /// </summary>  
    /// <param name="deviceDataUpdateEventCallbackHandler">The event callback handler for device data updates.</param>  
    /// <returns>An instance of <see cref="IDeviceDataUpdateController"/>.</returns>  
    IDeviceDataUpdateController GetControllerWithEventCallbackHandler(IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler);

    /// <summary>  
    /// Asynchronously retrieves the current device data update package.  
    /// </summary>  
    /// <param name="packageCategory">The category of the package.</param>  
    /// <returns>A task representing the asynchronous operation. The task result contains a dictionary with the current package.</returns>  
    Task<IReadOnlyDictionary<string,object>> GetCurrentDeviceDataUpdatePackageAsync(PackageCategory packageCategory);

    /// <summary>  
    /// Asynchronously retrieves the status of the device data update.  
    /// </summary>  
    /// <returns>
    /// A task representing the asynchronous operation. 
    /// The task result contains a <see cref="DeviceDataStatus"/> object.
    /// </returns>  
    Task<DeviceDataStatus> GetDeviceDataUpdateStatusAsync();
}
