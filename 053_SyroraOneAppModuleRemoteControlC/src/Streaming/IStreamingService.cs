/*
 * Async contract to select a streaming device and save a name for a MAC address.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

public interface IStreamingService
{
    Task SelectStreamingDeviceAsync(StreamingDevice device);
    Task SaveDeviceNameAsync(string name, string macAddress);
}
