using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate;

/// <summary>  
/// Represents the state of a device update.  
/// </summary>  
interface IDeviceUpdateState
{
    /// <summary>  
    /// Gets the port of the device.  
    /// </summary>  
    string Port { get; }

    /// <summary>  
    /// Gets the ID of the medium session.  
    /// </summary>  
    string MediumSessionId { get; }

    /// <summary>  
    /// Gets the name of the device update state.  
    /// </summary>  
    DeviceUpdateStateName UpdateStateName { get; }

    /// <summary>  
    /// Gets the entry time of the update state.  
    /// </summary>  
    DateTime UpdateStateEntryTime { get; }

    /// <summary>  
    /// Gets the chip service.  
    /// </summary>  
    IChipService ChipService { get; }

    /// <summary>  
    /// Called when the update session is beginned.  
    /// </summary>  
    /// <param name="data">The update command data.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task BeginUpdateSessionAsync(DeviceUpdateCommandData data);

    /// <summary>  
    /// Applies an update package to the device.  
    /// </summary>  
    /// <param name="token">The token associated with the update operation.</param>  
    /// <param name="updatePackage">The device update package to apply.</param>  
    /// <returns>The chip command for the update operation.</returns>  
    Task<ChipCommand> ApplyUpdateAsync(Guid token, DeviceUpdatePackage updatePackage);

    /// <summary>  
    /// Ends the update session.  
    /// </summary>  
    /// <param name="token">The token of the session.</param>  
    /// <param name="targetConnectionOption">The target connection option.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task EndUpdateSessionAsync(Guid token, TargetConnectionOption targetConnectionOption);

    /// <summary>  
    /// Initializes a device update session.  
    /// </summary>  
    /// <param name="data">The data for the device update command.</param>  
    /// <param name="bootApplicationId">The boot application ID.</param>  
    /// <param name="updateApplicationId">The update application ID.</param>  
    /// <returns>A task representing the asynchronous operation. The task result contains the chip command status.</returns>  
    Task<ChipCommand> InitializeDeviceUpdateSessionAsync(
        DeviceUpdateCommandData data,
        HiApplicationId bootApplicationId,
        HiApplicationId updateApplicationId);

    /// <summary>  
    /// Asynchronously confirms the device update.  
    /// </summary>  
    /// <param name="data">The device update command data.</param>  
    /// <param name="updateApplicationId">The ID of the update application.</param>  
    /// <returns>A task representing the asynchronous operation. The task result contains the chip command status.</returns>  
    Task<ChipCommand> ConfirmDeviceUpdateAsync(
        DeviceUpdateCommandData data,
        HiApplicationId updateApplicationId);

    /// <summary>  
    /// Restores a saved device update state.  
    /// </summary>  
    /// <param name="deviceState">The saved device update state.</param>  
    /// <returns>The restored device update state.</returns>  
    IDeviceUpdateState RestoreSavedDeviceUpdateState(DeviceUpdateUpdateState deviceState);

    /// <summary>  
    /// Sends keep-alive commands to the device.  
    /// </summary>  
    /// <param name="token">The token for the update session.</param>  
    /// <param name="hiApplicationId">The application ID.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task KeepAliveAsync(Guid token, HiApplicationId hiApplicationId);

    /// <summary>  
    /// Boots the device into the specified application.  
    /// </summary>  
    /// <param name="token">The token associated with the device update session.</param>  
    /// <param name="hiApplicationId">The application ID to boot into.</param>  
    /// <param name="serial">The serial number of the device.</param>  
    /// <returns>A task representing the asynchronous operation.</returns>  
    Task BootIntoApplicationAsync(Guid token, HiApplicationId hiApplicationId, string serial);
}
