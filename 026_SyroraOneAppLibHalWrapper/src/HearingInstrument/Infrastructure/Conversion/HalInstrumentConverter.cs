/*
 * Turns a detected instrument's detect-information dictionary, keyed by dotted strings, into a
 * DetectedHearingInstrument carrying identification and firmware data. Convert unwraps the
 * dictionary and pulls each field through small typed readers built on TryGetValue: the Read
 * helpers throw InvalidOperationException when a key is absent or holds another type, the Try
 * helpers return null, and some callers then substitute a default. Side and fitting state are
 * matched to enums case-insensitively, the hearing device generation is resolved through a chain
 * of fallbacks, and the update token hex text is parsed into a Guid. Apart from the injected
 * hardware model query, the class holds no state.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Model;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Conversion;

internal sealed class HalInstrumentConverter : IHalInstrumentConverter
{
    /// <summary>
    /// Compared case-insensitively in ReadSide, so "LEFT" and "Left" both give Side.Left.
    /// </summary>
    private const string LeftSideName = "left";
    private const string RightSideName = "right";
    /// <summary>
    /// Reported as the battery type when the battery type key is missing or does not hold a string.
    /// </summary>
    private const string UnknownBatteryType = "Unknown";
    private readonly IQueryHardwareAbstractionModel _queryHardwareAbstractionModel;

    public HalInstrumentConverter(IQueryHardwareAbstractionModel queryHardwareAbstractionModel)
    {
        _queryHardwareAbstractionModel = queryHardwareAbstractionModel;
    }

    /// <summary>
    /// Only a DetectedInstrument is accepted: any other DetectedInstrumentBase, and null, fall
    /// through to the ArgumentException at the end. A missing DetectInformation also gives
    /// ArgumentException, while a missing required key gives InvalidOperationException from the
    /// readers.
    /// </summary>
    public IHearingInstrument Convert(DetectedInstrumentBase instrument)
    {
        if (instrument is DetectedInstrument detectedInstrument)
        {
            var halDetectedInstrument = detectedInstrument.DetectInformation ?? throw new ArgumentException("Detect information can not be null!");
            // Required fields use the Read helpers and abort the whole conversion on a missing
            // key. Optional fields use the Try helpers and pass null or the fallback shown:
            // Unknown for the battery type, and an empty string for battery size and telecoil.
            // Arguments are positional, so their order must match the
            // DetectedInstrumentIdentificationData constructor.
            var idData = new DetectedInstrumentIdentificationData(
                ReadString(halDetectedInstrument, "HIID.SerialNumbers.serial_number"),
                ReadVersion(halDetectedInstrument, "HIID.PlatformVersionInfo.ReleasePackageVersion"),
                ReadUInt(halDetectedInstrument, "HIID.EIMGenericModelKey.GenericModel"),
                ReadVersion(halDetectedInstrument, "HIID.EIMGenericModelKey.GenericModelVersion"),
                ReadString(halDetectedInstrument, "HIID.ApplicationStagingInfo.FittingApplicationId"),
                ReadVersion(halDetectedInstrument, "HIID.ApplicationStagingInfo.FittingApplicationVersion"),
                ReadDateTime(halDetectedInstrument, "HIID.ApplicationStagingInfo.ApplicationLastUpdate"),
                ReadUInt(halDetectedInstrument, "HIID.EIMProductModelKey.InternalInstrumentBrand"),
                ReadUInt(halDetectedInstrument, "HIID.EIMProductModelKey.InternalInstrumentModel"),
                ReadUInt(halDetectedInstrument, "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration"),
                ReadVersion(halDetectedInstrument, "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfigurationVersion"),
                ReadVersion(halDetectedInstrument, "HIID.EIMProductModelKey.BrandedProductModelVersion"),
                TryReadString(halDetectedInstrument, "HIID.EIMHardwarePlatformConfigurationKey.BatteryType") ?? UnknownBatteryType,
                TryReadString(halDetectedInstrument, "HIID.EIMHardwarePlatformConfigurationKey.BatterySize") ?? string.Empty,
                TryReadString(halDetectedInstrument, "HIID.SerialNumbers.companion_serial_number"),
                TryReadString(halDetectedInstrument, "HIID.SerialNumbers.this_device_companion_id"),
                TryReadString(halDetectedInstrument, "HIID.SerialNumbers.other_device_companion_id"),
                ReadString(halDetectedInstrument, "HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle"),
                ReadManufacturerNameString(halDetectedInstrument),
                ReadModelNumberString(halDetectedInstrument),
                ReadString(halDetectedInstrument, "HIID.Wireless.software_revision_string"),
                TryReadString(halDetectedInstrument, "HIID.EIMHardwarePlatformConfigurationKey.Telecoil") ?? string.Empty,
                TryReadVersion(halDetectedInstrument, "HIID.PlatformVersionInfo.FinalImageVersion"),
                _queryHardwareAbstractionModel.GetStyleUid(halDetectedInstrument),
                TryReadUInt(halDetectedInstrument, "AppState.PairingTimer"),
                TryReadGuid(halDetectedInstrument, "HIID.ApplicationStagingInfo.FittingID"));

            // The style name is read once for the model and once for the marketing style, and both
            // receive null when it is absent. The raw detect-information dictionary is passed on
            // alongside the converted data.
            return new DetectedHearingInstrument(
                detectedInstrument.Port,
                ReadString(halDetectedInstrument, "HIID.Wireless.gap_device_name"),
                ReadSide(halDetectedInstrument),
                idData,
                ReadWfuData(halDetectedInstrument),
                detectedInstrument.DetectInformation,
                version: detectedInstrument.Version,
                HearingInstrumentModel.GetHearingInstrumentModel(idData, TryReadString(halDetectedInstrument, HalInstrumentData.StyleNameStringKey)),
                HearingInstrumentModel.GetHearingInstrumentMarketingStyle(idData, TryReadString(halDetectedInstrument, HalInstrumentData.StyleNameStringKey)),
                ReadFittingState(halDetectedInstrument),
                recoverableSettingsFound: detectedInstrument.RecoverableSettingsFound);
        }

        throw new ArgumentException("Hearing instrument data could not be read.");
    }

    /// <summary>
    /// Fails both when the key is absent and when its value is not a string.
    /// </summary>
    private static string ReadString(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        return TryReadString(instrumentData, valueKey) ?? throw GetNoValueException(valueKey);
    }

    private static string? TryReadString(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        // The as cast turns a missing key and a non-string value alike into null.
        return TryGetValue(instrumentData, valueKey) as string;
    }

    /// <summary>
    /// Expects a 16-element uint array with one element per Guid byte. Any other length or type
    /// gives null, and Convert.ToByte throws OverflowException for an element above 255.
    /// </summary>
    private static Guid? TryReadGuid(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        if (TryGetValue(instrumentData, valueKey) is not uint[] uuidArr || uuidArr.Length != 16)
        {
            return null;
        }

        return new Guid(uuidArr.Select(System.Convert.ToByte).ToArray());
    }

    /// <summary>
    /// The pattern needs a boxed uint exactly, so a boxed int or ulong counts as missing and
    /// throws.
    /// </summary>
    private static uint ReadUInt(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        if (TryGetValue(instrumentData, valueKey) is not uint uintValue)
        {
            throw GetNoValueException(valueKey);
        }

        return uintValue;
    }

    private static uint? TryReadUInt(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        if (TryGetValue(instrumentData, valueKey) is uint uintValue)
        {
            return uintValue;
        }

        return null;
    }

    /// <summary>
    /// Used only for the battery-low flag, which ReadWfuData treats as false when this returns
    /// null.
    /// </summary>
    private static bool? TryReadBool(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        if (TryGetValue(instrumentData, valueKey) is bool boolValue)
        {
            return boolValue;
        }

        return null;
    }

    private static Version ReadVersion(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        return TryReadVersion(instrumentData, valueKey) ?? throw GetNoValueException(valueKey);
    }

    private static Version? TryReadVersion(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        return TryGetValue(instrumentData, valueKey) as Version;
    }

    private static DateTime ReadDateTime(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        // There is no optional variant: a missing or non-DateTime last-update value always throws.
        return TryGetValue(instrumentData, valueKey) is DateTime dateTimeValue ? dateTimeValue : throw GetNoValueException(valueKey);
    }

    private static Side ReadSide(IReadOnlyDictionary<string, object> instrumentData)
    {
        // The fitted side is required. Any value other than left or right, ignoring case, becomes
        // Side.Unknown rather than an error.
        var fittedSide = ReadString(instrumentData, "HIID.ApplicationStagingInfo.FittedSide");

        return fittedSide switch
        {
            _ when fittedSide.Equals(LeftSideName, StringComparison.InvariantCultureIgnoreCase) => Side.Left,
            _ when fittedSide.Equals(RightSideName, StringComparison.InvariantCultureIgnoreCase) => Side.Right,
            _ => Side.Unknown,
        };
    }

    private static FittingState ReadFittingState(IReadOnlyDictionary<string, object> instrumentData)
    {
        // Matched against the enum member names through ToString, so renaming a FittingState
        // member changes which strings match. For example, "locked" gives Locked, and any
        // unmatched text gives Unknown.
        var fittingState = ReadString(instrumentData, "HIID.ProductionStagingInfo.FittingState");

        return fittingState switch
        {
            _ when fittingState.Equals(FittingState.NotFitted.ToString(), StringComparison.InvariantCultureIgnoreCase) => FittingState.NotFitted,
            _ when fittingState.Equals(FittingState.Verified.ToString(), StringComparison.InvariantCultureIgnoreCase) => FittingState.Verified,
            _ when fittingState.Equals(FittingState.Locked.ToString(), StringComparison.InvariantCultureIgnoreCase) => FittingState.Locked,
            _ => FittingState.Unknown,
        };
    }

    /// <summary>
    /// Only the software revision string is required here. Every other firmware field is optional,
    /// and the battery-low flag defaults to false.
    /// </summary>
    private static IFirmwareData ReadWfuData(IReadOnlyDictionary<string, object> detectInformation)
    {
        return new DetectedFirmwareData(
            TryReadVersion(detectInformation, "HIID.PlatformVersionInfo.PrimaryAppVersion"),
            TryReadVersion(detectInformation, "HIID.PlatformVersionInfo.MaintenanceAppVersion"),
            ResolveHDGenerationVersion(detectInformation),
            TryReadBool(detectInformation, "AppState.BatteryLow") ?? false,
            TryReadUpdateToken(detectInformation),
            ReadString(detectInformation, "HIID.Wireless.software_revision_string"),
            TryReadString(detectInformation, "AppState.DFU.UpdateStatus"),
            TryReadString(detectInformation, "DIS.FirmwareRevisionString"));
    }

    /// <summary>
    /// The DIS key wins, the HIID.Wireless key is the fallback, and an empty string is returned
    /// when neither holds a string.
    /// </summary>
    private static string ReadManufacturerNameString(IReadOnlyDictionary<string, object> detectInformation)
    {
        return TryReadString(detectInformation, "DIS.ManufacturerNameString")
               ?? TryReadString(detectInformation, "HIID.Wireless.manufacturer_name_string")
               ?? string.Empty;
    }

    private static string ReadModelNumberString(IReadOnlyDictionary<string, object> detectInformation)
    {
        return TryReadString(detectInformation, "DIS.ModelNumberString")
               ?? TryReadString(detectInformation, "HIID.Wireless.model_number_string")
               ?? string.Empty;
    }

    private static Version ResolveHDGenerationVersion(IReadOnlyDictionary<string, object> detectInformation)
    {
        // VERSIONING: This method resolves hd generation between different types of platforms.
        // To update with a new platform, add mapping rules into ResolveHDGenBasedOnFinalImageVersion and ResolveHDGenBasedOnPrimaryAppVersion.
        return TryReadVersion(detectInformation, "HIID.EIMGenericModelKey.HearingDeviceGeneration")
               ?? ResolveHDGenBasedOnFinalImageVersion(detectInformation)
               ?? ResolveHDGenBasedOnPrimaryAppVersion(detectInformation);
    }

    private static Version? ResolveHDGenBasedOnFinalImageVersion(IReadOnlyDictionary<string, object> detectInformation)
    {
        var finalImageVersion = TryReadVersion(detectInformation, "HIID.PlatformVersionInfo.FinalImageVersion");
        // For example, a FinalImageVersion of 7.x maps to generation 2.1. A missing value or a
        // major outside 5 to 8 yields null, so the primary app version is tried next.
        return finalImageVersion switch
        {
            { Major: 5 } => new Version(1, 5),
            { Major: 6 } => new Version(2, 0),
            { Major: 7 } => new Version(2, 1),
            { Major: 8 } => new Version(2, 2),
            _ => null
        };
    }

    private static Version? ResolveHDGenBasedOnPrimaryAppVersion(IReadOnlyDictionary<string, object> detectInformation)
    {
        var primaryAppVersion = TryReadVersion(detectInformation, "HIID.PlatformVersionInfo.PrimaryAppVersion");
        // For example, a PrimaryAppVersion of 3.x maps to generation 5.3. A missing value or a
        // major outside 1 to 4 yields null.
        return primaryAppVersion switch
        {
            { Major: 1 } => new Version(5, 0),
            { Major: 2 } => new Version(5, 2),
            { Major: 3 } => new Version(5, 3),
            { Major: 4 } => new Version(5, 4),
            _ => null
        };
    }

    private static Guid? TryReadUpdateToken(IReadOnlyDictionary<string, object> dfuDictionary)
    {
        // A missing or non-string token gives a null Guid.
        var rawUpdateToken = TryReadString(dfuDictionary, "AppState.DFU.UpdateToken");
        return ConvertToUpdateToken(rawUpdateToken);
    }

    private static object? TryGetValue(IReadOnlyDictionary<string, object> instrumentData, string valueKey)
    {
        if (!instrumentData.TryGetValue(valueKey, out var value))
        {
            return null;
        }

        return value;
    }

    private static Guid? ConvertToUpdateToken(string? rawUpdateToken)
    {
        if (rawUpdateToken == null)
        {
            return null;
        }

        // Removes trailing apostrophes and every "h'" occurrence, so for example h'0A0B' becomes
        // the bare digits 0A0B.
        string hexString = rawUpdateToken.TrimEnd('\'').Replace("h'", string.Empty);
        // Only the first 16 bytes are kept. The Guid byte-array constructor throws
        // ArgumentException when fewer than 16 remain, and any non-hex character makes
        // Convert.ToByte throw FormatException.
        byte[] bytes = HexToByteArray(hexString).Take(16).ToArray();
        return new Guid(bytes);
    }

    private static IEnumerable<byte> HexToByteArray(string input)
    {
        // Each byte needs two hex digits, so odd-length input is rejected before parsing.
        if (input.Length % 2 != 0)
        {
            throw new ArgumentException("Length of input hex string must be an even number.");
        }

        int length = input.Length / 2;
        var bytes = new byte[length];

        for (int i = 0; i < length; i++)
        {
            // Each pair is parsed base 16, for example "0A" to 10, and the bytes keep the string's
            // order.
            bytes[i] = System.Convert.ToByte(input.Substring(i * 2, 2), 16);
        }

        return bytes;
    }

    /// <summary>
    /// The message names the missing key, which identifies the failing field in logs.
    /// </summary>
    private static InvalidOperationException GetNoValueException(string valueKey)
    {
        return new InvalidOperationException(valueKey + " key not found in DetectInformation of detected instrument");
    }
}
