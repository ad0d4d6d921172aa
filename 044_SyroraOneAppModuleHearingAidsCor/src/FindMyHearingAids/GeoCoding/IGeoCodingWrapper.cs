/*
 * Turns a MAUI location into a geocoded address; the result may be null.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.GeoCoding;

public interface IGeoCodingWrapper
{
    Task<GeocodedAddress?> GeoCodePositionAsync(Microsoft.Maui.Devices.Sensors.Location geoLocation);
}
