namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;

/// <summary>  
/// Represents a mediator for device updates.  
/// </summary>  
public interface IDeviceUpdateMediator
{
    /// <summary>  
    /// Subscribes to device update notifications.  
    /// </summary>  
    /// <param name="updateToken">The update token.</param>  
    void Subscribe(Guid updateToken);

    /// <summary>  
    /// Unsubscribes from device update notifications.  
    /// </summary>  
    void Unsubscribe();

    /// <summary>  
    /// Raises the internal event when the device update status changes.  
    /// </summary>  
    /// <param name="status">The device update status.</param>  
    void RaiseInternalUpdateStatusChanged(DeviceUpdateStatus status);

    /// <summary>  
    /// Raises the internal event when the device update progress changes.  
    /// </summary>  
    /// <param name="progress">The device update progress.</param>  
    void RaiseInternalUpdateProgressChanged(UpdateProgress progress);

    /// <summary>  
    /// Sets the device update state information.  
    /// </summary>  
    /// <param name="stateName">The name of the update state.</param>  
    /// <param name="stateEntryTime">The entry time of the update state.</param>  
    void SetDeviceUpdateStateInfo(DeviceUpdateStateName stateName, DateTime stateEntryTime);
}
