using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Bonding information across every medium in the session, not a single port.
/// </summary>
internal interface IBondedDevices
{
    /// <summary>
    ///     Gets a list of currently bonded devices for all mediums in session
    /// </summary>
    /// <returns>
    ///     Task result is an array of bonded devices infos
    /// </returns>
    Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync();
}
