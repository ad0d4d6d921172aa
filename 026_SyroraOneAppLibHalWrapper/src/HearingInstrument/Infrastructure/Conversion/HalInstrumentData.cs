/*
 * Holds the dotted key names of the detect-information dictionary, together with a few value
 * constants used to interpret what those keys return. The keys fall into groups by prefix (HIID,
 * DIS, AppState and HAL), following the dictionary's own naming. Of the shown code,
 * HalInstrumentConverter reads only StyleNameStringKey from here and spells the other keys out as
 * literals, so changing a key here does not change what Convert reads.
 * HearingInstrumentModelBuilder takes its style and telecoil comparison values from this class.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Conversion;

internal static class HalInstrumentData
{
    public const string DeviceNameKey = "HIID.Wireless.gap_device_name";
    public const string HiSideKey = "HIID.ApplicationStagingInfo.FittedSide";
    public const string SerialNumberKey = "HIID.SerialNumbers.serial_number";
    public const string GenericModelKey = "HIID.EIMGenericModelKey.GenericModel";
    public const string GenericModelVersionKey = "HIID.EIMGenericModelKey.GenericModelVersion";
    public const string ApplicationLastUpdate = "HIID.ApplicationStagingInfo.ApplicationLastUpdate";
    public const string FittingStateKey = "HIID.ProductionStagingInfo.FittingState";
    public const string FittingApplicationIdKey = "HIID.ApplicationStagingInfo.FittingApplicationId";
    public const string FittingApplicationVersionKey = "HIID.ApplicationStagingInfo.FittingApplicationVersion";
    public const string FittingIdKey = "HIID.ApplicationStagingInfo.FittingID";
    public const string InternalInstrumentBrandKey = "HIID.EIMProductModelKey.InternalInstrumentBrand";
    public const string InternalInstrumentModelKey = "HIID.EIMProductModelKey.InternalInstrumentModel";
    public const string HardwarePlatformConfigurationKey = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";
    public const string HardwarePlatformConfigurationVersionKey = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfigurationVersion";
    public const string BrandedProductModelVersionKey = "HIID.EIMProductModelKey.BrandedProductModelVersion";
    public const string BatteryTypeKey = "HIID.EIMHardwarePlatformConfigurationKey.BatteryType";
    public const string BatterySizeKey = "HIID.EIMHardwarePlatformConfigurationKey.BatterySize";
    public const string ReleasePackageVersionKey = "HIID.PlatformVersionInfo.ReleasePackageVersion";
    public const string PrimaryAppVersionKey = "HIID.PlatformVersionInfo.PrimaryAppVersion";
    public const string MaintenanceAppVersionKey = "HIID.PlatformVersionInfo.MaintenanceAppVersion";
    public const string FinalImageVersion = "HIID.PlatformVersionInfo.FinalImageVersion";
    public const string HiidInterfaceVersion = "HIID.PlatformVersionInfo.HIIDInterfaceVersion";
    public const string CompanionSerialNumberKey = "HIID.SerialNumbers.companion_serial_number";
    public const string ThisDeviceCompanionIdKey = "HIID.SerialNumbers.this_device_companion_id";
    public const string OtherDeviceCompanionIdKey = "HIID.SerialNumbers.other_device_companion_id";
    public const string AudiologicalStyleKey = "HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle";
    public const string Telecoil = "HIID.EIMHardwarePlatformConfigurationKey.Telecoil";
    /// <summary>
    /// ReadManufacturerNameString tries this DIS key first and falls back to the HIID.Wireless key
    /// on the next line. The two model number keys below are paired the same way.
    /// </summary>
    public const string ManufacturerNameStringKey = "DIS.ManufacturerNameString";
    public const string ManufacturerNameStringCapellaKey = "HIID.Wireless.manufacturer_name_string";
    public const string ModelNumberStringKey = "DIS.ModelNumberString";
    public const string ModelNumberStringCapellaKey = "HIID.Wireless.model_number_string";
    public const string SoftwareRevisionStringKey = "HIID.Wireless.software_revision_string";
    public const string HdGenerationKey = "HIID.EIMGenericModelKey.HearingDeviceGeneration";
    public const string CorrelationIdKey = "HIID.ApplicationStagingInfo.HiCorrelationId";
    /// <summary>
    /// Two firmware revision keys exist; the converter puts the DIS value into the firmware data.
    /// </summary>
    public const string FirmwareRevisionFittingManagerKey = "HIID.Wireless.firmware_revision_string";
    public const string FirmwareRevisionDetectInformationKey = "DIS.FirmwareRevisionString";
    public const string StyleKey = "HIID.EIMProductModelKey.Style";
    /// <summary>
    /// When this holds a non-blank value, HearingInstrumentModelBuilder shows it verbatim as the
    /// marketing style instead of the mapped audiological style.
    /// </summary>
    public const string StyleNameStringKey = "HIID.Wireless.style_name_string";
    public const string BatteryLowKey = "AppState.BatteryLow";
    public const string UpdateTokenKey = "AppState.DFU.UpdateToken";
    public const string PairingTimer = "AppState.PairingTimer";
    /// <summary>
    /// Compared case-insensitively with the audiological style to choose the path that appends a
    /// power indication.
    /// </summary>
    public const string BteStyle = "BTE";
    /// <summary>
    /// Compared with ordinal, case-sensitive equality, so only this exact text counts as having a
    /// telecoil. The converter passes an empty string when the key is missing.
    /// </summary>
    public const string TelecoilCapability = "Yes";
    public const string CustomCategoryStyleName = "Custom";
    public const string StyleCategoryKey = "HIPC.AudiologicalStyle.";
    public const string UpdateStatus = "AppState.DFU.UpdateStatus";
    public const string ReconnectionStrategyKey = "HAL.ReconnectionStrategy";
    public const string BleCoordinatedSetSupportedKey = "HAL.BleCoordinatedSetSupported";
    /// <summary>
    /// Matched case-insensitively. Only these two styles get telecoil and rechargeable markers, so
    /// NanoBTE and NanoRITE show their style name alone.
    /// </summary>
    public static readonly IReadOnlyCollection<string> MiniStyles = ["MiniBTE", "MiniRITE"];
}
