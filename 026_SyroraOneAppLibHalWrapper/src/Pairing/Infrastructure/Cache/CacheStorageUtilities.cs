/*
 * Rebuilds a freshly detected hearing instrument by filling its blank identification and device
 * fields from a cached instrument with the same serial number. FillDataFromCache picks the cached
 * side, trying left before right. MergeDataFromCache then builds a new DetectedHearingInstrument
 * field by field: the detected value wins unless it is blank, and a blank takes the cached value.
 * FillSideForHearingInstrument copies an instrument with only its side replaced. The only state is
 * a shared default Version used as the blank marker.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class CacheStorageUtilities : ICacheStorageUtilities
{
    /// <summary>
    /// Default-constructed Version used as the blank marker; a detected version equal to it is
    /// replaced by the cached one.
    /// </summary>
    private static readonly Version _emptyVersion = new Version();

    /// <summary>
    /// Returns the detected instrument unchanged when the cache is null or when neither cached side
    /// has the detected serial number. Left is checked first, so if both cached sides carry the
    /// same serial number, the left entry is merged.
    /// </summary>
    public IHearingInstrument FillDataFromCache(IHearingInstrument detectedInstrument,
        InstrumentsGroup? instrumentsGroupCache)
    {
        if ((instrumentsGroupCache?.Left) != null &&
            IsCachedHearingInstrumentSerialNumberSimilar(detectedInstrument, instrumentsGroupCache.Left))
        {
            return MergeDataFromCache(detectedInstrument, instrumentsGroupCache.Left);
        }

        if ((instrumentsGroupCache?.Right) != null &&
            IsCachedHearingInstrumentSerialNumberSimilar(detectedInstrument, instrumentsGroupCache.Right))
        {
            return MergeDataFromCache(detectedInstrument, instrumentsGroupCache.Right);
        }

        return detectedInstrument;
    }

    /// <summary>
    /// Copies each property of detectedHi positionally into a new DetectedHearingInstrument,
    /// replacing only the side. The eleventh constructor argument is passed as null rather than
    /// copied.
    /// </summary>
    public IHearingInstrument FillSideForHearingInstrument(IHearingInstrument detectedHi, InternalFramework.Side side) =>
        new DetectedHearingInstrument(detectedHi.Port, detectedHi.Name, side, detectedHi.IdentificationData,
            detectedHi.FirmwareData, detectedHi.RawHiData, detectedHi.Version, detectedHi.Model,
            detectedHi.MarketingStyle, detectedHi.FittingState, null, detectedHi.RecoverableSettingsFound);

    /// <summary>
    /// Match on exact equality of the two serial numbers and nothing else, so a cached entry with a
    /// different side or port still matches.
    /// </summary>
    private bool IsCachedHearingInstrumentSerialNumberSimilar(IHearingInstrument hearingInstrument,
        IHearingInstrument hearingInstrumentCache)
        => hearingInstrument.IdentificationData.SerialNumber == hearingInstrumentCache.IdentificationData.SerialNumber;

    private IHearingInstrument MergeDataFromCache(IHearingInstrument detectedHearingInstrument,
        IHearingInstrument hearingInstrumentCache)
    {
        // Serial number, last fitting date, pairing timer and fitting id always come from the
        // detected data. The other identification fields fall back to the cache only when the
        // detected value is blank (0, string.Empty or the default Version). For example, detected
        // GenericModel 0 with cached 7 gives 7, while detected 3 with cached 7 gives 3.
        var serialNumber = detectedHearingInstrument.IdentificationData.SerialNumber;
        var releasePackageVersion =
            detectedHearingInstrument.IdentificationData.ReleasePackageVersion == _emptyVersion
                ? hearingInstrumentCache.IdentificationData.ReleasePackageVersion
                : detectedHearingInstrument.IdentificationData.ReleasePackageVersion;
        var genericModel = detectedHearingInstrument.IdentificationData.GenericModel == 0
            ? hearingInstrumentCache.IdentificationData.GenericModel
            : detectedHearingInstrument.IdentificationData.GenericModel;
        var genericModelVersion =
            detectedHearingInstrument.IdentificationData.GenericModelVersion == _emptyVersion
                ? hearingInstrumentCache.IdentificationData.GenericModelVersion
                : detectedHearingInstrument.IdentificationData.GenericModelVersion;
        // Strings are compared with == string.Empty, so a null detected string is kept as null;
        // only an empty string takes the cached value. For example, detected "" with cached "A"
        // gives "A", but detected null gives null.
        var fittingApplicationId = detectedHearingInstrument.IdentificationData.FittingApplicationId == string.Empty
            ? hearingInstrumentCache.IdentificationData.FittingApplicationId
            : detectedHearingInstrument.IdentificationData.FittingApplicationId;
        var fittingApplicationVersion =
            detectedHearingInstrument.IdentificationData.FittingApplicationVersion == _emptyVersion
                ? hearingInstrumentCache.IdentificationData.FittingApplicationVersion
                : detectedHearingInstrument.IdentificationData.FittingApplicationVersion;
        var lastFittingDate = detectedHearingInstrument.IdentificationData.LastFittingDate;
        var internalInstrumentBrand = detectedHearingInstrument.IdentificationData.InternalInstrumentBrand == 0
            ? hearingInstrumentCache.IdentificationData.InternalInstrumentBrand
            : detectedHearingInstrument.IdentificationData.InternalInstrumentBrand;
        var internalInstrumentModel = detectedHearingInstrument.IdentificationData.InternalInstrumentModel == 0
            ? hearingInstrumentCache.IdentificationData.InternalInstrumentModel
            : detectedHearingInstrument.IdentificationData.InternalInstrumentModel;
        var hardwarePlatformConfiguration = detectedHearingInstrument.IdentificationData.HardwarePlatformConfiguration == 0
            ? hearingInstrumentCache.IdentificationData.HardwarePlatformConfiguration
            : detectedHearingInstrument.IdentificationData.HardwarePlatformConfiguration;
        // This value is computed from the hardware platform configuration version fields.
        var hardwarePlatformVersion =
            detectedHearingInstrument.IdentificationData.HardwarePlatformConfigurationVersion == _emptyVersion
                ? hearingInstrumentCache.IdentificationData.HardwarePlatformConfigurationVersion
                : detectedHearingInstrument.IdentificationData.HardwarePlatformConfigurationVersion;
        var brandedProductModelVersion =
            detectedHearingInstrument.IdentificationData.BrandedProductModelVersion == _emptyVersion
                ? hearingInstrumentCache.IdentificationData.BrandedProductModelVersion
                : detectedHearingInstrument.IdentificationData.BrandedProductModelVersion;
        var batteryType = detectedHearingInstrument.IdentificationData.BatteryType == string.Empty
            ? hearingInstrumentCache.IdentificationData.BatteryType
            : detectedHearingInstrument.IdentificationData.BatteryType;
        var batterySize = detectedHearingInstrument.IdentificationData.BatterySize == string.Empty
            ? hearingInstrumentCache.IdentificationData.BatterySize
            : detectedHearingInstrument.IdentificationData.BatterySize;
        // The companion fields use ?? instead: only null takes the cached value, and any non-null
        // detected value is kept as it is.
        var companionSerialNumber = detectedHearingInstrument.IdentificationData.CompanionSerialNumber ??
                                    hearingInstrumentCache.IdentificationData.CompanionSerialNumber;
        var thisDeviceCompanionId = detectedHearingInstrument.IdentificationData.ThisDeviceCompanionId ??
                                    hearingInstrumentCache.IdentificationData.ThisDeviceCompanionId;
        var otherDeviceCompanionId = detectedHearingInstrument.IdentificationData.OtherDeviceCompanionId ??
                                     hearingInstrumentCache.IdentificationData.OtherDeviceCompanionId;
        var audiologicalStyle = detectedHearingInstrument.IdentificationData.AudiologicalStyle == string.Empty
            ? hearingInstrumentCache.IdentificationData.AudiologicalStyle
            : detectedHearingInstrument.IdentificationData.AudiologicalStyle;
        var manufacturerNameString = detectedHearingInstrument.IdentificationData.ManufacturerNameString == string.Empty
            ? hearingInstrumentCache.IdentificationData.ManufacturerNameString
            : detectedHearingInstrument.IdentificationData.ManufacturerNameString;
        var modelNumberString = detectedHearingInstrument.IdentificationData.ModelNumberString == string.Empty
            ? hearingInstrumentCache.IdentificationData.ModelNumberString
            : detectedHearingInstrument.IdentificationData.ModelNumberString;
        var softwareRevisionString = detectedHearingInstrument.IdentificationData.SoftwareRevisionString == string.Empty
            ? hearingInstrumentCache.IdentificationData.SoftwareRevisionString
            : detectedHearingInstrument.IdentificationData.SoftwareRevisionString;
        var telecoil = detectedHearingInstrument.IdentificationData.Telecoil == string.Empty
            ? hearingInstrumentCache.IdentificationData.Telecoil
            : detectedHearingInstrument.IdentificationData.Telecoil;
        var finalImageVersion = detectedHearingInstrument.IdentificationData.FinalImageVersion == _emptyVersion
            ? hearingInstrumentCache.IdentificationData.FinalImageVersion
            : detectedHearingInstrument.IdentificationData.FinalImageVersion;
        var style = detectedHearingInstrument.IdentificationData.Style == 0
            ? hearingInstrumentCache.IdentificationData.Style
            : detectedHearingInstrument.IdentificationData.Style;
        var pairingTimer = detectedHearingInstrument.IdentificationData.PairingTimer;
        var fittingId = detectedHearingInstrument.IdentificationData.FittingId;

        // The arguments are positional, so their order must match the
        // DetectedInstrumentIdentificationData constructor; hardwarePlatformVersion fills the slot
        // after hardwarePlatformConfiguration.
        var dii = new DetectedInstrumentIdentificationData(serialNumber, releasePackageVersion, genericModel,
            genericModelVersion, fittingApplicationId, fittingApplicationVersion, lastFittingDate,
            internalInstrumentBrand, internalInstrumentModel, hardwarePlatformConfiguration, hardwarePlatformVersion,
            brandedProductModelVersion, batteryType, batterySize, companionSerialNumber, thisDeviceCompanionId,
            otherDeviceCompanionId, audiologicalStyle, manufacturerNameString, modelNumberString,
            softwareRevisionString,
            telecoil, finalImageVersion, style, pairingTimer, fittingId);

        // Port, firmware data, raw data, fitting state and the recoverable-settings flag are
        // always taken from the detected instrument, so cached values of these never appear in the
        // result.
        var port = detectedHearingInstrument.Port;
        var name = detectedHearingInstrument.Name == string.Empty
            ? hearingInstrumentCache.Name
            : detectedHearingInstrument.Name;
        // Side.Unknown counts as blank, so a detection without a known side takes the cached
        // instrument's side.
        var side = detectedHearingInstrument.Side == InternalFramework.Side.Unknown
            ? hearingInstrumentCache.Side
            : detectedHearingInstrument.Side;
        var firmwareData = detectedHearingInstrument.FirmwareData;
        var rawHiData = detectedHearingInstrument.RawHiData;
        var version = detectedHearingInstrument.Version == _emptyVersion
            ? hearingInstrumentCache.Version
            : detectedHearingInstrument.Version;
        var model = detectedHearingInstrument.Model == string.Empty
            ? hearingInstrumentCache.Model
            : detectedHearingInstrument.Model;
        var marketingStyle = detectedHearingInstrument.MarketingStyle == string.Empty
            ? hearingInstrumentCache.MarketingStyle
            : detectedHearingInstrument.MarketingStyle;
        var fittingState = detectedHearingInstrument.FittingState;
        var recoverableSettingsFound = detectedHearingInstrument.RecoverableSettingsFound;

        // The eleventh argument is null here as well, so the merged instrument carries that value
        // from neither source.
        return new DetectedHearingInstrument(port, name, side, dii, firmwareData, rawHiData, version, model,
            marketingStyle, fittingState, null, recoverableSettingsFound);
    }
}
