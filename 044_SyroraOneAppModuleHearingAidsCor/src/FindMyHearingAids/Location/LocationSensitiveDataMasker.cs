/*
 * Masks coordinates in log properties named exactly "Location". It replaces the sign and
 * whole-number part of latitude and longitude with an asterisk and keeps the decimals.
 */
using System.Text.RegularExpressions;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

public sealed partial class LocationSensitiveDataMasker : ILogSensitiveDataMasker
{
    public const string LatitudeRegexPattern = @"Latitude: -?\d{1,2}(?<lat>\.\d+)";
    public const string LongitudeRegexPattern = @"Longitude: -?\d{1,3}(?<lon>\.\d+)";

    [GeneratedRegex(LatitudeRegexPattern)]
    private static partial Regex LatitudeRegex();

    [GeneratedRegex(LongitudeRegexPattern)]
    private static partial Regex LongitudeRegex();

    public bool ShouldMatch(string propertyName) => propertyName == "Location";

    public string ProcessProperty(string value)
    {
        var latitudeRegex = LatitudeRegex();
        var longitudeRegex = LongitudeRegex();

        // Example: "Latitude: -47.3769, Longitude: 8.5417" becomes "Latitude: *.3769, Longitude:
        // *.5417"; a value with no decimal part does not match and is left as it is.
        value = latitudeRegex.Replace(value, "Latitude: *${lat}");
        return longitudeRegex.Replace(value, "Longitude: *${lon}");
    }
}
