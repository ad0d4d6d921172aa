namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate;

/// <summary>  
/// Represents a factory for creating <see cref="IDeviceDataUpdateController"/> instances.  
/// </summary>  
public interface IDeviceDataUpdateControllerFactory
{
    /// <summary>  
    /// Creates an instance of <see cref="IDeviceDataUpdateController"/>.  
    /// </summary>  
    /// <param name="mediumSessionId">The medium session ID.</param>  
    /// <param name="port">The port.</param>  
    /// <returns>An instance of <see cref="IDeviceDataUpdateController"/>.</returns>  
    /// <remarks>Use GetControllerWithEventCallbackHandler method in <see cref="IDeviceDataUpdateController"/> interface to attach a callback hanlder.</remarks>    
    IDeviceDataUpdateController Create(string mediumSessionId, string port);

    /// <summary>  
    /// Creates an instance of <see cref="IDeviceDataUpdateController"/> with a specified event callback handler.  
    /// </summary>  
    /// <param name="mediumSessionId">The medium session ID.</param>  
    /// <param name="port">The port.</param>  
    /// <param name="deviceDataUpdateEventCallbackHandler">The event callback handler for device data updates.</param>  
    /// <returns>An instance of <see cref="IDeviceDataUpdateController"/>.</returns>  
    IDeviceDataUpdateController Create(string mediumSessionId, string port, IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler);
}
