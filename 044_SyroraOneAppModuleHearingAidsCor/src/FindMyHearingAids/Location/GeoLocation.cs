using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

/// <summary>
/// Represents a wrapper for location data with accessible methods for retrieving the location.
/// </summary>
/// <param name="Latitude">The latitude component of the geographic coordinate.</param>
/// <param name="Longitude">The longitude component of the geographic coordinate.</param>
/// <param name="AccuracyRadiusMeters">The accuracy of the geolocation reading in meters.</param>
public sealed record GeoLocation(double Latitude, double Longitude, double? AccuracyRadiusMeters = null)
{
    /// <summary>
    /// Accuracy passes through as reported and stays null when the platform gives no accuracy
    /// value.
    /// </summary>
    public static GeoLocation FromMauiLocation(Microsoft.Maui.Devices.Sensors.Location location) =>
        new(location.Latitude, location.Longitude, location.Accuracy);
}
