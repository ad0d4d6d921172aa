namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

/// <summary>
/// Wrapper for a simpler API provided by the .NET MAUI Location API.
/// </summary>
public interface IGeoLocationWrapper
{
    /// <summary>
    /// Asynchronously tries to fetch the current geolocation.
    /// </summary>
    /// <returns>The current geolocation or null if it fails to fetch it.</returns>
    Task<GeoLocation?> GetLocationAsync();
}
