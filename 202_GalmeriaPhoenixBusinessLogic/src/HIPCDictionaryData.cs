/*
 * Holds the string keys of HIPC dictionary data and the value strings that go with them. Most keys
 * have the form "HIPC.<Feature>", and their values have the form "HIPC.<Feature>.<Option>". A few
 * keys carry no "HIPC." prefix. Every member is a public const string. Assemblies that reference
 * one copy its text when they compile, so changing a string here means rebuilding those callers
 * too.
 */
using System;


namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// The collection of constants used in HIPC dictionary data. 
    /// </summary>
    public static class HipcDictionaryData
    {
        /// <summary>
        /// HIPC supported functionality keys.
        /// </summary>
        public const string BatterySizeKey = "HIPC.BatterySize";
        /// <summary>
        /// RechargeableBattery, on the next line, is a value for this key and shares its
        /// "HIPC.BatteryType." prefix.
        /// </summary>
        public const string BatteryTypeKey = "HIPC.BatteryType";
        public const string RechargeableBattery = "HIPC.BatteryType.LiIon"; // lithium battery
        public const string FittingLevelKey = "HIPC.FittingLevel";
        /// <summary>
        /// The member name and the key text differ: ProductModelKey stores
        /// "HIPC.InternalInstrumentModel". Search by the text, not the name, when tracing stored
        /// data.
        /// </summary>
        public const string ProductModelKey = "HIPC.InternalInstrumentModel";
        public const string InternalInstrumentBrandKey = "HIPC.InternalInstrumentBrand"; 
        public const string GenericModelKey = "HIPC.GenericModel";
        public const string AudiologicalStyleKey = "HIPC.AudiologicalStyle"; 
        public const string StyleCategoryKey = "HIPC.StyleCategory"; 
        public const string HardwarePlatformKey = "HIPC.HardwarePlatform"; 
        public const string ChipsetKey = "HIPC.Chipset"; // a.k.a. ASIC/SoC
        /// <summary>
        /// This key has no "HIPC." prefix, so a filter that selects keys by that prefix skips it.
        /// </summary>
        public const string ReleasePackageVersionKey = "ReleasePackageVersion";
        public const string StyleKey = "HIPC.Style";
        

        public const string EarSidePhysicalKey = "HIPC.EarSidePhysical";
        /// <summary>
        /// The "any side" value is spelled "UniSide" in the stored text.
        /// </summary>
        public const string EarSidePhysicalAnySide = "HIPC.EarSidePhysical.UniSide";
        public const string EarSidePhysicalRight = "HIPC.EarSidePhysical.Right";
        public const string EarSidePhysicalLeft = "HIPC.EarSidePhysical.Left";
        /// <summary>
        /// Its values, AccelerationDetectionSupported and AccelerationDetectionUnsupported, sit
        /// below the motion sensor constants and end in ".Yes" and ".No".
        /// </summary>
        public const string AccelerationDetectionKey = "HIPC.AccelerationDetection"; 
        public const string MotionSensorKey = "HIPC.MotionSensor";
        public const string MotionSensorNone = "HIPC.MotionSensor.None";
        public const string MotionSensorAccelerometer = "HIPC.MotionSensor.Accelerometer";
        public const string AccelerationDetectionSupported = "HIPC.AccelerationDetection.Yes";
        public const string AccelerationDetectionUnsupported = "HIPC.AccelerationDetection.No";
        /// <summary>
        /// Three values follow for this key: Digital, DigitalWithStopPoints and None. The stop
        /// points variant extends the Digital text, so a prefix match on the Digital value would
        /// also match it.
        /// </summary>
        public const string ControlWheelKey = "HIPC.ControlWheel";
        public const string ControlWheelDigital = "HIPC.ControlWheel.Digital";
        public const string ControlWheelDigitalWithStopPoints = "HIPC.ControlWheel.DigitalWithStopPoints";
        public const string NoControlWheel = "HIPC.ControlWheel.None";
        public const string DaiFMConnectorKey = "HIPC.DAIFMConnector";
        public const string DaiFMConnectorAvailable = "HIPC.DAIFMConnector.Yes";
        public const string DaiFMConnectorUnavailable = "HIPC.DAIFMConnector.No";
        public const string MicrophoneKey = "HIPC.Microphone";
        public const string SingleMicrophone = "HIPC.Microphone.Single";
        public const string DualMicrophone = "HIPC.Microphone.Dual";
        public const string LedKey = "HIPC.LED";
        public const string NoLed = "HIPC.LED.None";
        public const string SingleColorLed = "HIPC.LED.SingleColor";
        public const string BicolorLed = "HIPC.LED.BiColor";
        /// <summary>
        /// The key text says "MagnetDetector" while the member says Detection. Its values use the
        /// same "HIPC.MagnetDetector." prefix.
        /// </summary>
        public const string MagnetDetectionKey = "HIPC.MagnetDetector";
        public const string MagnetDetectionSupported = "HIPC.MagnetDetector.Yes";
        public const string MagnetDetectionUnsupported = "HIPC.MagnetDetector.No";
        public const string PhoneCoilKey = "HIPC.PhoneCoil"; 
        public const string PhoneCoilAvailable = "HIPC.PhoneCoil.Yes"; 
        public const string PhoneCoilUnavailable = "HIPC.PhoneCoil.No"; 
        public const string PushButtonKey = "HIPC.PushButton";
        public const string SinglePushButton = "HIPC.PushButton.Single";
        public const string DoublePushButton = "HIPC.PushButton.Double";
        /// <summary>
        /// SingleAndDouble is its own value and is not a mix of the Single and Double strings.
        /// </summary>
        public const string SingleAndDoublePushButton = "HIPC.PushButton.SingleAndDouble";
        public const string NoPushButton = "HIPC.PushButton.None";
        public const string RemovableSpeakerKey = "HIPC.RemovableSpeaker"; 
        public const string HasRemovableSpeaker = "HIPC.RemovableSpeaker.Yes"; 
        public const string NoRemovableSpeaker = "HIPC.RemovableSpeaker.No"; 
        
        public const string TelecoilKey = "HIPC.Telecoil";
        public const string TelecoilAvailable = "HIPC.Telecoil.Yes";
        public const string TelecoilUnavailable = "HIPC.Telecoil.No";
        /// <summary>
        /// WirelessKey stores "HIPC.NearlinkRadio", and its values are NL4, NL1 and None.
        /// WirelessRFKey below is a separate key with its own Yes/No values.
        /// </summary>
        public const string WirelessKey = "HIPC.NearlinkRadio";
        public const string WirelessNL4 = "HIPC.NearlinkRadio.NL4";
        public const string WirelessNL1 = "HIPC.NearlinkRadio.NL1";
        public const string NoWireless = "HIPC.NearlinkRadio.None";
        public const string WirelessRFKey = "HIPC.WirelessRF";
        public const string WirelessRFSupported = "HIPC.WirelessRF.Yes";
        public const string WirelessRFUnsupported = "HIPC.WirelessRF.No";
        public const string HearingDeviceTypeKey = "HIPC.HearingDeviceType";

        /// <summary>
        /// HIInterfaceTypeKey has no value constants here. The HearingDeviceType values follow it
        /// but belong to HearingDeviceTypeKey above.
        /// </summary>
        public const string HIInterfaceTypeKey = "HIPC.HIInterface";
        
        public const string HearingDeviceTypeHI = "HIPC.HearingDeviceType.HI";
        public const string HearingDeviceTypeBAHS = "HIPC.HearingDeviceType.BAHS";
        public const string HearingDeviceTypeCI = "HIPC.HearingDeviceType.CI";
        public const string EarpieceKey = "HIPC.Earpiece";
        public const string EarpieceNone = "HIPC.Earpiece.None";
        /// <summary>
        /// PerceivedOpenDome and OpenDome are separate values, and neither string is a prefix of
        /// the other.
        /// </summary>
        public const string EarpiecePerceivedOpenDome = "HIPC.Earpiece.PerceivedOpenDome";
        public const string EarpieceOpenDome = "HIPC.Earpiece.OpenDome";
        
        /// <summary>
        /// Hook, Vent and Tubing each have only a "None" value defined here. Any other value for
        /// these keys has no constant in this class.
        /// </summary>
        public const string HookKey = "HIPC.Hook";
        public const string HookNone = "HIPC.Hook.None";

        public const string VentKey = "HIPC.Vent";
        public const string VentNone = "HIPC.Vent.None";

        public const string TubingKey = "HIPC.Tubing";
        public const string TubingNone = "HIPC.Tubing.None";

        public const string AttachmentMethodKey = "HIPC.AttachmentMethod";
        public const string AttachmentMethodNone = "HIPC.AttachmentMethod.None";
        public const string AttachmentMethodAbutment = "HIPC.AttachmentMethod.Abutment";
        public const string AttachmentMethodSoftband = "HIPC.AttachmentMethod.Softband";
        /// <summary>
        /// The member is named Implant but the value text ends in "Implanted".
        /// </summary>
        public const string AttachmentMethodImplant = "HIPC.AttachmentMethod.Implanted";

        /// <summary>
        /// This key and the next have neither the "HIPC." prefix nor a "Key" suffix on the member
        /// name.
        /// </summary>
        public const string ConfigurationPackageChecksum = "ConfigurationPackageChecksum";
        public const string ESPlatformChecksum = "ESPlatformChecksum";
    }
}
