/*
 * Event naming the streaming device on a HiPort by raw MAC bytes, with an optional handle that
 * defaults to null.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalStreamingDevice:  BaseHiEvent
{
    public HalStreamingDevice(string hiPort, byte[] macAddress,  int? deviceHandle = null) : base(hiPort)
    {
        MacAddress = macAddress;
        DeviceHandle = deviceHandle;
    }
    public byte[] MacAddress { get; }
    public int? DeviceHandle { get; }
}
