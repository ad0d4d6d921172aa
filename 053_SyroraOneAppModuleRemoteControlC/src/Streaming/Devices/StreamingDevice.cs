using System.Net.NetworkInformation;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

/// <summary>
/// A streaming device known to the instruments (a handle per instrument, NoHandle where one does not know it),
/// with the name the user gave it.
/// </summary>
public sealed record StreamingDevice(
    string Name,
    PhysicalAddress MacAddress,
    int LeftHiHandle,
    int RightHiHandle,
    bool IsSelected,
    bool IsLeSupported)
{
    public const int NoHandle = -1;

    /// <summary>Only one instrument of the pair knows the device.</summary>
    public bool ExistsInOneFromPair => LeftHiHandle == NoHandle || RightHiHandle == NoHandle;
}
