using System.Net.NetworkInformation;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

/// <summary>
/// A streaming device known to both instruments, with the name the user gave it.
/// </summary>
public sealed record StreamingDevice(
    string Name,
    PhysicalAddress MacAddress,
    int LeftHiHandle,
    int RightHiHandle,
    bool IsSelected,
    bool IsLeSupported);
