using Syrora.OneApp.Lib.InternalFramework.Location;

namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Location;

/// <summary>
/// Provides country of device SIM card
/// </summary>
public interface IDeviceCountryProvider
{
    /// <summary>
    /// Get device country code
    /// </summary>
    CountryCode GetDeviceCountryCode();
}
