using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

/// <summary>
/// Wrapper for a simpler API provided by the .NET MAUI Location API.
/// </summary>
public class GeoLocationWrapper : IGeoLocationWrapper
{
    const GeolocationAccuracy Accuracy = GeolocationAccuracy.High;

    IGeolocation geolocation;
    IAppLogger<GeoLocationWrapper> logger;

    public GeoLocationWrapper(IGeolocation geolocation, IAppLogger<GeoLocationWrapper> logger)
    {
        this.geolocation = geolocation;
        this.logger = logger;
    }

    /// <summary>
    /// A single request waits at most ten seconds.
    /// </summary>
    static readonly TimeSpan GeolocationRequestTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Asynchronously tries to fetch the current geolocation.
    /// </summary>
    /// <returns>The current geolocation or null if it fails to fetch it.</returns>
    public async Task<GeoLocation?> GetLocationAsync()
    {
        // Every failure is logged and turned into a null result, so callers never see an exception
        // from here.
        try
        {
            logger.LogOperationStarted(caller: nameof(GetLocationAsync));
            var request = new GeolocationRequest(Accuracy, GeolocationRequestTimeout);
            // A null reading from the platform also ends in a null result, without a failure log.
            if (await geolocation.GetLocationAsync(request) is var location && location is not null)
            {
                var geoLocation = GeoLocation.FromMauiLocation(location);
                LogLocation(geoLocation, context: "Location reading");
                return geoLocation;
            }
        }
        catch (Exception ex)
        {
            logger.LogOperationFailed(ex, caller: nameof(GetLocationAsync));
        }

        return null;
    }
    
    /// <summary>
    /// Logs the current location together with the context it was read in.
    /// </summary>
    private void LogLocation(GeoLocation location, string context)
    {
        logger.Debug(
            "GeoLocation changed by {Context}. Location: {@Location}",
            context,
            location);
    }
}
