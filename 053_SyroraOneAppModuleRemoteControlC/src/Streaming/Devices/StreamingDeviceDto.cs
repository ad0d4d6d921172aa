namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

/// <summary>
/// A device name the user saved for a streaming device address.
/// </summary>
public sealed class StreamingDeviceDto(string name, string macAddress)
{
    public string Name { get; set; } = name;

    public string MacAddress { get; } = macAddress;
}
