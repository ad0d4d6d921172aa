/*
 * Lets callers signal that a streaming device name changed, with no arguments and no result.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

public interface IStreamingDevicesNameRefreshNotifier
{
    void NotifyStreamingDeviceNameChanged();
}
