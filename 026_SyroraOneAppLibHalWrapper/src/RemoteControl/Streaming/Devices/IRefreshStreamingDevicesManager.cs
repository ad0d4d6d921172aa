namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;

public interface IRefreshStreamingDevicesManager
{
    /// <summary>
    /// Refresh the streaming devices. Update callback:
    /// - StreamingDevice
    /// </summary>
    Task Refresh();
}
