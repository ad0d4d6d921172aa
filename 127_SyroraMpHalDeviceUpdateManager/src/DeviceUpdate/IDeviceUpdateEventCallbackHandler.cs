namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;

/// <summary>  
/// Interface representing an event callback handler for device updates.  
/// </summary>  
public interface IDeviceUpdateEventCallbackHandler
{
    /// <summary>  
    /// Event that is triggered when an error occurs during a device update.  
    /// </summary>  
    event EventHandler<UpdateErrorEventArgs>? DeviceUpdateError;

    /// <summary>  
    /// Event that is triggered when the device update status changes.  
    /// </summary>  
    event EventHandler<UpdateStatusChangedEventArgs>? DeviceUpdateStatusChanged;

    /// <summary>  
    /// Event that is triggered when the device update progress changes.  
    /// </summary>  
    event EventHandler<UpdateProgressChangedEventArgs>? DeviceUpdateProgressChanged;

    /// <summary>  
    /// Handles the error that occurred during a device update.  
    /// </summary>  
    /// <param name="args">The error event arguments.</param>  
    void UpdateError(UpdateErrorEventArgs args);

    /// <summary>  
    /// Handles the device update status change event.  
    /// </summary>  
    /// <param name="args">The status change event arguments.</param>  
    void UpdateStatusChanged(UpdateStatusChangedEventArgs args);

    /// <summary>  
    /// Handles the device update progress change event.  
    /// </summary>  
    /// <param name="args">The progress change event arguments.</param>  
    void UpdateProgressChanged(UpdateProgressChangedEventArgs args);
}
