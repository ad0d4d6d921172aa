/*
 * Dotted lookup keys: most follow HIID.<section>.<field>, with sections such as SerialNumbers,
 * ApplicationStagingInfo and PlatformVersionInfo, while the last two use an AppState prefix. They
 * are const strings, so C# copies each value into the code that uses it, and changing a value
 * needs those callers rebuilt.
 */
namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Collection of keys for commonly used values from a HIID file.
    /// </summary>
    public static class HiidKeys
    {
        // Device properties 
        public const string SerialNumber = "HIID.SerialNumbers.serial_number";
        /// <summary>
        /// FittedSide, FittingId and the other ApplicationStagingInfo keys share one section
        /// prefix; FittingId's text ends in FittingID with capital letters.
        /// </summary>
        public const string FittedSide = "HIID.ApplicationStagingInfo.FittedSide";
        public const string FittingId = "HIID.ApplicationStagingInfo.FittingID";
        /// <summary>
        /// Inside HiidKeys the simple name FittingState means this constant, not the FittingState
        /// class, so code here must qualify the class.
        /// </summary>
        public const string FittingState = "HIID.ProductionStagingInfo.FittingState";
        public const string ApplicationLastUpdate = "HIID.ApplicationStagingInfo.ApplicationLastUpdate";
        public const string ApplicationVersion = "HIID.ApplicationStagingInfo.ApplicationVersion";
        public const string HiCorrelationId = "HIID.ApplicationStagingInfo.HiCorrelationId";
        public const string FittingLevel = "HIID.EIMHardwarePlatformConfigurationKey.FittingLevel";// Digital fitting level: L0 - L4 
        public const string BatterySize = "HIID.EIMHardwarePlatformConfigurationKey.BatterySize";
        public const string ReleasePackageVersion = "HIID.PlatformVersionInfo.ReleasePackageVersion";
        /// <summary>
        /// The key text spells RunTime with a capital T, unlike the member name; a case-sensitive
        /// lookup needs the text as written.
        /// </summary>
        public const string RuntimeMemoryMapVersion = "HIID.PlatformVersionInfo.RunTimeMemoryMapVersion";
        public const string RuntimeCommandMapVersion = "HIID.PlatformVersionInfo.RuntimeCommandMapVersion";
        public const string HiidInterfaceVersion = "HIID.PlatformVersionInfo.HIIDInterfaceVersion";
        public const string FittingApplicationVersion = "HIID.ApplicationStagingInfo.FittingApplicationVersion";
        public const string InternalInstrumentModel = "HIID.EIMProductModelKey.InternalInstrumentModel";
        public const string InternalInstrumentBrand = "HIID.EIMProductModelKey.InternalInstrumentBrand";
        public const string BrandedProductModelVersion = "HIID.EIMProductModelKey.BrandedProductModelVersion";
        public const string HardwarePlatformConfiguration = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";
        public const string GenericModel = "HIID.EIMGenericModelKey.GenericModel";
        public const string Style = "HIID.EIMProductModelKey.Style";  
        public const string RemovableSpeaker = "HIID.EIMHardwarePlatformConfigurationKey.RemovableSpeaker";
        public const string EarPiece = "HIID.EIMAcousticalModelKey.EarPiece";
        public const string Hook = "HIID.EIMAcousticalModelKey.Hook";
        public const string Vent = "HIID.EIMAcousticalModelKey.Vent";
        /// <summary>
        /// FittingLevelAcoustics sits under EIMAcousticalModelKey and is a separate key from
        /// FittingLevel.
        /// </summary>
        public const string FittingLevelAcoustics = "HIID.EIMAcousticalModelKey.FittingLevelAcoustics";
        public const string Telecoil = "HIID.EIMHardwarePlatformConfigurationKey.Telecoil";
        public const string ControlWheel = "HIID.EIMHardwarePlatformConfigurationKey.ControlWheel";
        public const string EarSidePhysical = "HIID.EIMHardwarePlatformConfigurationKey.EarSidePhysical";
        public const string AudiologicalStyle = "HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle";
        public const string PrimaryAppVersion = "HIID.PlatformVersionInfo.PrimaryAppVersion";

        // AppState
        public const string AppStateBattery = "AppState.Battery";
        /// <summary>
        /// AppState keys lack the HIID prefix, so any filtering on "HIID." leaves them out.
        /// </summary>
        public const string AppStateBatteryLow = "AppState.BatteryLow";
    }
}
