/*
 * Tracks the selected and known streaming devices in HiData, and selects or removes devices by
 * their left and right handles.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;

public interface IStreamingDevicesManager
{
    IObservable<HiData<byte[]>> SelectedDeviceStream { get; }
    IObservable<HiData<IReadOnlyList<StreamingDevice>>> KnownDevicesStream { get; }
    HiData<IReadOnlyList<StreamingDevice>> CurrentStreamingDevices { get; }

    /// <summary>
    /// Either handle may be null here, while selecting a device needs both handles.
    /// </summary>
    Task RemoveBondedStreamingDevice(int? leftHandle, int? rightHandle);
    Task SelectStreamingDeviceAsync(int leftHandle, int rightHandle, byte[] macAddress);
}
