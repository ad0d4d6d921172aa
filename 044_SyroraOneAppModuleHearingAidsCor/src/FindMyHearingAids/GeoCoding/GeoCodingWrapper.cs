/*
 * Turns a coordinate into a reduced street address with MAUI's IGeocoding, returning null instead
 * of throwing when no address can be had.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.GeoCoding;

using Location = Microsoft.Maui.Devices.Sensors.Location;

/// <summary>
/// Fields copied from the placemark; any of them may be null.
/// </summary>
public sealed record GeocodedAddress(
    string? Thoroughfare,
    string? SubThoroughfare,
    string? FeatureName,
    string? Locality,
    string? SubAdminArea);

public class GeoCodingWrapper : IGeoCodingWrapper
{
    private IGeocoding _geocoding;
    private IAppLogger<GeoCodingWrapper> _logger;

    public GeoCodingWrapper(IGeocoding geocoding, IAppLogger<GeoCodingWrapper> logger)
    {
        _geocoding = geocoding;
        _logger = logger;
    }

    public async Task<GeocodedAddress?> GeoCodePositionAsync(Location geoLocation)
    {
        try
        {
            var placeMarks = await _geocoding.GetPlacemarksAsync(geoLocation.Latitude, geoLocation.Longitude);
            // Only the first placemark is used; an empty result gives null.
            var placeMark = placeMarks.FirstOrDefault();
            return placeMark != null
                ? new GeocodedAddress(placeMark.Thoroughfare, placeMark.SubThoroughfare, placeMark.FeatureName,
                    placeMark.Locality, placeMark.SubAdminArea)
                : null;
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            // An unsupported device is logged as a warning, not an error; this catch has to stay
            // ahead of the general one, which would otherwise take it.
            _logger.Warning(fnsEx, "Geocoding is not supported on this device.");
            return null;
        }
        catch (Exception ex)
        {
            // Any other failure also returns null, so callers see errors and empty results the
            // same way.
            _logger.Error(ex, "Geocoding couldn't obtain any results due to error.");
            return null;
        }
    }
}
