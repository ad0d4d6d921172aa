/*
 * Describes a streaming device seen by one side: its raw MAC bytes, device type, optional handle,
 * and a PhysicalAddress built once from those bytes when the object is constructed.
 */
using System.Net.NetworkInformation;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;

public sealed class StreamingDevice(Side side, byte[] macAddress, StreamingDeviceType deviceType, int? deviceHandle = null)
{
    public Side Side { get; } = side;
    public byte[] MacAddress { get; } = macAddress;

    public int? DeviceHandle { get; } = deviceHandle;

    /// <summary>
    /// Returns a PhysicalAddress built from the supplied MacAddress bytes
    /// </summary>
    public PhysicalAddress Address { get; } = new(macAddress);

    public StreamingDeviceType DeviceType { get; } = deviceType;
}
