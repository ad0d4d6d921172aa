namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;

/// <summary>  
/// Represents a factory for creating instances of <see cref="IDeviceUpdateController"/>.  
/// </summary>  
public interface IDeviceUpdateControllerFactory
{
    /// <summary>  
    /// Creates and returns an instance of <see cref="IDeviceUpdateController"/>.  
    /// </summary>  
    /// <param name="mediumSessionId">The medium session ID associated with the device.</param>  
    /// <param name="port">The port of the devices connection.</param>  
    /// <param name="deviceUpdateEventCallbackHandler">The event callback handler for device updates.</param>  
    /// <returns>An instance of <see cref="IDeviceUpdateController"/>.</returns>  
    IDeviceUpdateController Create(string mediumSessionId, string port, IDeviceUpdateEventCallbackHandler deviceUpdateEventCallbackHandler);
}
