using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts;

/// <summary>
/// The int inside HiData is nullable, so a reading may be absent.
/// </summary>
public interface IRssiProvider
{
    /// <summary>
    /// Returns the Received signal strength indication (in dBm).
    /// </summary>
    /// <returns>Received signal strength indication.</returns>
    Task<HiData<int?>> GetRssiAsync();
}
