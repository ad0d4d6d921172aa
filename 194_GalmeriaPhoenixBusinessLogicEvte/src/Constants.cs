/*
 * Holds string names and fixed locators for this provider. Most entries are constant strings in
 * groups: mode names, hardware identifier keys, content setup element names and a settings file
 * name. The rest are locator objects for the hearing system part. There is no mutable state and no
 * call order to follow, since every member is read-only once the type is initialised.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider
{
    /// <summary>
    /// Being internal and static, the class cannot be instantiated, and its members are visible
    /// only inside this assembly.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// These are mode names kept as plain strings. Comparing a value against them with ordinary
        /// string equality is exact and case-sensitive, so "cros" would not match "Cros".
        /// </summary>
        internal const string ProdRegCros = "Cros";
        internal const string ProdRegManual = "Manual";
        internal const string ProdRegAuto = "Auto";
        internal const string ProdRegPause = "Pause";
       
        internal const string ProdRegMicOnly = "MicOnly";
        internal const string ProdRegStreamOnly = "StreamOnly";
        internal const string ProdRegMicAndStream = "MicAndStream";

        internal const string ProdRegOn = "On";

        //Constants for HIIDs
        internal const string HiidEIMProductModelKey = "EIMProductModelKey";
        /// <summary>
        /// Every string value in this class differs from every other, so no two keys compare equal.
        /// </summary>
        internal const string HiidEIMGenericModelKey = "EIMGenericModelKey";
        internal const string HiidEIMHardwarePlatformConfigurationKey = "EIMHardwarePlatformConfigurationKey";
        internal const string HiidEIMAcousticalModelKey = "EIMAcousticalModelKey";
        internal const string HiidInternalInstrumentBrand = "InternalInstrumentBrand";
        internal const string HiidInternalInstrumentModel = "InternalInstrumentModel";
        internal const string HiidStyle = "Style";
        internal const string HiidGenericModel = "GenericModel";
        internal const string HiidGenericModelVersion = "GenericModelVersion";
        internal const string HiidPushButton = "PushButton";
        internal const string HiidControlWheelDigital = "ControlWheelDigital";
        internal const string HiidControlWheelCWithStopPointsDigital = "ControlWheelCWithStopPointsDigital";

        internal const string HiidFittingLevel = "FittingLevel";
        internal const string HiidEarPiece = "EarPiece";
        internal const string HiidFittingLevelAcoustics = "FittingLevelAcoustics";
        internal const string HiidVent = "Vent";

        internal const string HiddDoublePushButton = "DoublePushButton";
        internal const string HiddTelecoil = "Telecoil";
        internal const string HiddAccelerationDetection = "AccelerationDetection";
        internal const string HiddDAIFMConnector = "DAIFMConnector";
        internal const string HiddDualMicrophone = "DualMicrophone";
        internal const string HiddLED = "LED";
        internal const string HiddLEDbiColor = "LEDbiColor";
        internal const string HiddMagnetDetection = "MagnetDetection";
        internal const string HiddPhoneCoil = "PhoneCoil";
        internal const string HiddRemovableSpeaker = "RemovableSpeaker";
        internal const string HiddWirelessNL1 = "WirelessNL1";
        internal const string HiddWirelessNL4 = "WirelessNL4";
        internal const string HiddWirelessRF = "WirelessRF";
        /// <summary>
        /// These two identifiers use underscores, but the strings they store are PascalCase, so the
        /// identifier spelling does not match the stored value.
        /// </summary>
        internal const string Hidd_companion_serial_number = "CompanionSerialNumber";
        internal const string Hidd_software_revision_string = "SoftwareRevisionString";

        internal const string HiddDrawerOrientation = "DrawerOrientation";
        internal const string HiddPhysicalSide = "PhysicalSide";
        internal const string HiddBatterySize = "BatterySize";
        internal const string HiddAudiologicalStyle = "AudiologicalStyle";
        internal const string HiddHardwarePlatformConfiguration = "HardwarePlatformConfiguration";
        internal const string HiddTubing = "Tubing";

        internal const string HiddHardwarePlatformConfigurationVersion = "HardwarePlatformConfigurationVersion";
        internal const string HiddBrandedProductModelVersion = "BrandedProductModelVersion";

        //Constants for HLTVs
        internal const string HiidContentSetups = "ContentSetups";
        /// <summary>
        /// ContentSetups and ContentSetup, like Variables and Variable, differ only by a trailing
        /// s, so using the wrong one still compiles and silently yields the other name.
        /// </summary>
        internal const string HiidContentSetup = "ContentSetup";
        internal const string HiidLink = "Link";
        internal const string HiidVariables = "Variables";
        internal const string HiidVariable = "Variable";
        internal const string HiidTextValue = "TextValue";
        /// <summary>
        /// Unlike the entries around it, this is a file name with its extension rather than a key.
        /// </summary>
        internal const string NoahSettingsFile = "BusinessSystemSettings.xml";

        //Permanent HiProdRegs
        internal static readonly HiProdRegsLocator ProdRegVolumeControlEnable = new HiProdRegsLocator(SystemPart.Hearing, null, null, "LocalControl", "LocalVolumeControlEnable");
        /// <summary>
        /// These are static readonly rather than const because C# allows const only for built-in
        /// value types and strings. Each locator object is created once, when the static fields are
        /// initialised, and the same instance is shared by every reader.
        /// </summary>
        internal static readonly HiProdRegsLocator ProdRegAutophoneEnable = new HiProdRegsLocator(SystemPart.Hearing, null, null, "AuxDetection", "GmrDetection");
        internal static readonly HiProdRegsLocator ProdRegBinauralStreamingMode = new HiProdRegsLocator(SystemPart.Hearing, null, null, "BinauralStreaming", "Mode");
        internal static readonly HiProdRegsLocator ProdRegAdaptationManagerGlobalMode = new HiProdRegsLocator(SystemPart.Hearing, null, null, "AdaptationManagerGlobal", "Mode");
        /// <summary>
        /// This shares its group name with the previous locator and differs only in the last
        /// argument, CurrentStep instead of Mode.
        /// </summary>
        internal static readonly HiProdRegsLocator ProdRegAdaptationManagerGlobalCurrentStep = new HiProdRegsLocator(SystemPart.Hearing, null, null, "AdaptationManagerGlobal", "CurrentStep");
        internal static readonly HiProdRegsLocator ProdRegCrosSourceMixing = new HiProdRegsLocator(SystemPart.Hearing, null, null, "InputSource", "CrosSourceMixing");
        /// <summary>
        /// Every locator here passes SystemPart.Hearing with both middle arguments null, so the
        /// last two strings alone tell them apart.
        /// </summary>
        internal static readonly HiProdRegsLocator ProdRegFrequencyLoweringEnable = new HiProdRegsLocator(SystemPart.Hearing, null, null, "FrequencyLoweringEnable", "Active");
    }
}
