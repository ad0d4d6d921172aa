/*
 * Stores a location for one side, returning a DateTime, and reads back the stored model for a
 * side, which may be null.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

public interface IFmhaLocalStorage
{
    Task<DateTime> StoreLocation(Side side, Microsoft.Maui.Devices.Sensors.Location geolocation);

    Task<FmhaLocationModel?> GetStoredLocation(Side side);
}
