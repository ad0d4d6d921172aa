/*
 * Event for one side carrying raw MAC bytes and an optional device handle, null by default.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;

public sealed class StreamingDeviceEvent(Side side, byte[] macAddress, int? deviceHandle = null) : HiEvent(side)
{
    public byte[] MacAddress { get; } = macAddress;
    public int? DeviceHandle { get; } = deviceHandle;
}
