namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate;

/// <summary>  
/// Interface representing the event callback handler for device data updates.  
/// </summary>  
public interface IDeviceDataUpdateEventCallbackHandler
{
    /// <summary>  
    /// Event that is triggered when an error occurs during device data update.  
    /// </summary>  
    event EventHandler<DeviceDataUpdateErrorEventArgs> DeviceDataUpdateError;

    /// <summary>  
    /// Event that is triggered when the device data update status changes.  
    /// </summary>  
    event EventHandler<DeviceDataUpdateStatusChangedEventArgs> DeviceDataUpdateStatusChanged;

    /// <summary>  
    /// Handles the error that occurred during device data update.  
    /// </summary>  
    /// <param name="mediumSessionId">The ID of the medium session.</param>  
    /// <param name="port">The port information.</param>  
    /// <param name="errorId">The ID of the error.</param>  
    /// <param name="infoMessage">The informational message associated with the error.</param>  
    void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage);

    /// <summary>  
    /// Handles the status change of the device data update.  
    /// </summary>  
    /// <param name="mediumSessionId">The ID of the medium session.</param>  
    /// <param name="port">The port information.</param>  
    /// <param name="status">The updated status of the device data.</param>  
    void UpdateStatusChanged(string mediumSessionId, string port, DeviceDataUpdateStatus status);
}
