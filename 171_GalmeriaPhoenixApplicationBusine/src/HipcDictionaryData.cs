namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Central place to hold dictionary keys and values used in routines quering hipc data from dictionary.
    /// </summary>
    public static class HipcDictionaryData
    {
        /* HIPC key names and possible key values */      

        /// <summary>
        /// The key name for battery size in HIPC data
        /// </summary>
        public const string BatterySizeKey = "HIPC.BatterySize";

        /// <summary>
        /// The key name for fitting level in HIPC data
        /// </summary>
        public const string FittingLevelKey = "HIPC.FittingLevel";

        /// <summary>
        /// The key name for instrument model in HIPC data
        /// </summary>
        public const string ProductModelKey = "HIPC.InternalInstrumentModel";

        /// <summary>
        /// The key name for ReleasePackageVersion
        /// </summary>
        public const string ReleasePackageVersionKey = "ReleasePackageVersion";
       
        /// <summary>
        /// The key name for instrument style in HIPC data
        /// </summary>
        public const string StyleKey = "HIPC.Style";

        /// <summary>
        /// The key name for instrument style category in HIPC data
        /// </summary>
        public const string StyleCategoryKey = "HIPC.StyleCategory";

        /// <summary>
        /// The key name for instrument side in HIPC data
        /// </summary>
        public const string EarSidePhysicalKey = "HIPC.EarSidePhysical";


        /// <summary>
        /// Possible value for EarSidePhysicalKey in HIPC data when the instrument is not side specific
        /// </summary>
        public const string EarSidePhysicalAnySide = "HIPC.EarSidePhysical.UniSide";


        /// <summary>
        /// Possible value for EarSidePhysicalKey in HIPC data
        /// </summary>
        public const string EarSidePhysicalRight = "HIPC.EarSidePhysical.Right";


        /// <summary>
        /// Possible value for EarSidePhysicalKey in HIPC data
        /// </summary>
        public const string EarSidePhysicalLeft = "HIPC.EarSidePhysical.Left";


        /// <summary>
        /// The key name for acceleration detection in HIPC data
        /// </summary>
        public const string AccelerationDetectionKey = "HIPC.AccelerationDetection";


        /// <summary>
        /// Possible value for AccelerationDetectionKey in HIPC data when acceleration detection is available
        /// </summary>
        public const string AccelerationDetectionSupported = "HIPC.AccelerationDetection.Yes";


        /// <summary>
        /// Possible value for AccelerationDetectionKey in HIPC data when there is no acceleration detection
        /// </summary>
        public const string AccelerationDetectionUnsupported = "HIPC.AccelerationDetection.No";


        /// <summary>
        /// The key name for control wheel availability in HIPC data
        /// </summary>
        public const string ControlWheelKey = "HIPC.ControlWheel";


        /// <summary>
        /// Possible value for ControlWheelKey in HIPC data when control wheel is digital
        /// </summary>
        public const string ControlWheelDigital = "HIPC.ControlWheel.Digital";


        /// <summary>
        /// Possible value for ControlWheelKey in HIPC data when control wheel is digital with stop points
        /// </summary>
        public const string ControlWheelDigitalWithStopPoints = "HIPC.ControlWheel.DigitalWithStopPoints";


        /// <summary>
        /// Possible value for ControlWheelKey in HIPC data when there is no control wheel
        /// </summary>
        public const string NoControlWheel = "HIPC.ControlWheel.None";


        /// <summary>
        /// The key name for audio input connector availability in HIPC data
        /// </summary>
        public const string DaiFMConnectorKey = "HIPC.DAIFMConnector";


        /// <summary>
        /// Possible value for DaiFMConnectorKey in HIPC data
        /// </summary>
        public const string DaiFMConnectorAvailable = "HIPC.DAIFMConnector.Yes";


        /// <summary>
        /// Possible value for DaiFMConnectorKey in HIPC data when daifm connector is not available
        /// </summary>
        public const string DaiFMConnectorUnavailable = "HIPC.DAIFMConnector.No";

        /// <summary>
        /// The key name for microphone amount in HIPC data
        /// </summary>
        public const string MicrophoneKey = "HIPC.Microphone";


        /// <summary>
        /// Possible value for MicrophoneKey in HIPC data when instrument has only single microphone
        /// </summary>
        public const string SingleMicrophone = "HIPC.Microphone.Single";


        /// <summary>
        /// Possible value for MicrophoneKey in HIPC data when instrument has dual microphone
        /// </summary>
        public const string DualMicrophone = "HIPC.Microphone.Dual";

        /// <summary>
        /// The key name for led availability in HIPC data
        /// </summary>
        public const string LedKey = "HIPC.LED";


        /// <summary>
        /// Possible value for LedKey in HIPC data when there is not led
        /// </summary>
        public const string NoLed = "HIPC.LED.None";


        /// <summary>
        /// Possible value for LedKey in HIPC data
        /// </summary>
        public const string SingleColorLed = "HIPC.LED.SingleColor";


        /// <summary>
        /// Possible value for LedKey in HIPC data
        /// </summary>
        public const string BicolorLed = "HIPC.LED.BiColor";

        /// <summary>
        /// The key name for magnet detection availability in HIPC data
        /// </summary>
        public const string MagnetDetectionKey = "HIPC.MagnetDetector";


        /// <summary>
        /// Possible value for MagnetDetectionKey in HIPC data
        /// </summary>
        public const string MagnetDetectionSupported = "HIPC.MagnetDetector.Yes";


        /// <summary>
        /// Possible value for MagnetDetectionKey in HIPC data
        /// </summary>
        public const string MagnetDetectionUnsupported = "HIPC.MagnetDetector.No";

        /// <summary>
        /// The key name for phone coil availability in HIPC data
        /// </summary>
        public const string PhoneCoilKey = "HIPC.PhoneCoil";


        /// <summary>
        /// Possible value for PhoneCoilKey in HIPC data
        /// </summary>
        public const string PhoneCoilAvailable = "HIPC.PhoneCoil.Yes";


        /// <summary>
        /// Possible value for PhoneCoilKey in HIPC data
        /// </summary>
        public const string PhoneCoilUnavailable = "HIPC.PhoneCoil.No";

        /// <summary>
        /// The key name for push button availability in HIPC data.
        /// This has existed to make fitting module backwards compatible with older HIPC releases
        /// Preferred way to detect control wheel is through key ControlWheelKey
        /// </summary>
        public const string PushButton = "PushButton";

        /// <summary>
        /// The key name for availability of buttons and taps control in HIPC data
        /// </summary>
        public const string PushButtonKey = "HIPC.PushButton";


        /// <summary>
        /// This is a possible value for PushButtonKey. It is a different key from the legacy
        /// "PushButton" key above, which has no "HIPC." prefix.
        /// </summary>
        public const string SinglePushButton = "HIPC.PushButton.Single";


        /// <summary>
        /// This is a possible value for PushButtonKey. Like the other values, it carries the full
        /// "HIPC.PushButton." prefix, so compare against the whole string, not a suffix.
        /// </summary>
        public const string DoublePushButton = "HIPC.PushButton.Double";


        /// <summary>
        /// This is its own value for PushButtonKey, not a combination of SinglePushButton and
        /// DoublePushButton. A check for single-button support that tests only for SinglePushButton
        /// will not match it.
        /// </summary>
        public const string SingleAndDoublePushButton = "HIPC.PushButton.SingleAndDouble";

        /// <summary>
        /// Possible value for PushButtonKey in HIPC data when control wheel or buttons and taps are not available
        /// </summary>
        public const string NoPushButton = "HIPC.PushButton.None";

        /// <summary>
        /// The key name for removable speakers in HIPC data
        /// </summary>
        public const string RemovableSpeakerKey = "HIPC.RemovableSpeaker";


        /// <summary>
        /// Possible value for RemovableSpeakerKey in HIPC data
        /// </summary>
        public const string HasRemovableSpeaker = "HIPC.RemovableSpeaker.Yes";

        /// <summary>
        /// Possible value for RemovableSpeakerKey in HIPC data
        /// </summary>
        public const string NoRemovableSpeaker = "HIPC.RemovableSpeaker.No";

        /// <summary>
        /// The key name for t-coil availability in HIPC data
        /// </summary>
        public const string TelecoilKey = "HIPC.Telecoil";

        /// <summary>
        /// Possible value for TelecoilKey in HIPC data
        /// </summary>
        public const string TelecoilAvailable = "HIPC.Telecoil.Yes";


        /// <summary>
        /// Possible value for TelecoilKey in HIPC data
        /// </summary>
        public const string TelecoilUnavailable = "HIPC.Telecoil.No";

        /// <summary>
        /// The key name for wireless availability in HIPC data
        /// </summary>
        public const string WirelessKey = "HIPC.NearlinkRadio";
    
        
        /// <summary>
        /// Possible value for WirelessKey in HIPC data
        /// </summary>
        public const string WirelessNL4 = "HIPC.NearlinkRadio.NL4";


        /// <summary>
        /// Possible value for WirelessKey in HIPC data
        /// </summary>
        public const string WirelessNL1 = "HIPC.NearlinkRadio.NL1";


        /// <summary>
        /// Possible value for WirelessKey in HIPC data when wireless is not available
        /// </summary>
        public const string NoWireless = "HIPC.NearlinkRadio.None";


        /// <summary>
        /// The key name for wireless RF gain availability in HIPC data.
        /// Used to determine should we display wireless RF trimmer.
        /// </summary>
        public const string WirelessRFKey = "HIPC.WirelessRF";


        /// <summary>
        /// Possible value for WirelessRFKey in HIPC data when wireless RF is supported
        /// </summary>
        public const string WirelessRFSupported = "HIPC.WirelessRF.Yes";


        /// <summary>
        /// Possible value for WirelessRFKey in HIPC data when wireless RF is not available
        /// </summary>
        public const string WirelessRFUnsupported = "HIPC.WirelessRF.No";

        /// <summary>
        /// The key name for battery type in HIPC data
        /// </summary>
        public const string BatteryTypeKey = "HIPC.BatteryType";

        /// <summary>
        /// Possible value for BatteryTypeKey in HIPC data
        /// </summary>
        public const string RechargeableBattery = "HIPC.BatteryType.LiIon";

        /// <summary>
        /// The key name for fixed battery type in HIPC data
        /// </summary>
        public const string FixedBatteryTypeKey = "HIPC.FixedBattery";

        /// <summary>
        /// Possible value for FixedBatteryTypeKey in HIPC data
        /// </summary>
        public const string FixedBattery = "HIPC.FixedBattery.Yes";

        /// <summary>
        /// The key name for HearingDeviceType in HIPC data.
        /// Determines the hearing device type for Fitting SW operation.
        /// </summary>
        public const string HearingDeviceTypeKey = "HIPC.HearingDeviceType";

        /// <summary>
        /// The key name for HIInterfaceType in HIPC data.
        /// This originates from Audiology, it's for their purposes
        /// </summary>
        public const string HIInterfaceTypeKey = "HIPC.HIInterface";

        /// <summary>
        /// Possible value for HearingDeviceType in HIPC data.
        /// Fitting SW operation like a conventional hearing aid
        /// </summary>
        public const string HearingDeviceTypeHI = "HIPC.HearingDeviceType.HI";

        /// <summary>
        /// Possible value for HearingDeviceType in HIPC data.
        /// Fitting SW operation like a bone conduction hearing aid
        /// </summary>
        public const string HearingDeviceTypeBAHS = "HIPC.HearingDeviceType.BAHS";

        /// <summary>
        /// Possible value for HearingDeviceType in HIPC data.
        /// Fitting SW operation like a cochlear implant.
        /// </summary>
        public const string HearingDeviceTypeCI = "HIPC.HearingDeviceType.CI";

        /// <summary>
        /// The key name for earpiece type in HIPC data
        /// </summary>
        public const string EarpieceTypeKey = "HIPC.Earpiece";

        /// <summary>
        /// The key name for hook type in HIPC data
        /// </summary>
        public const string HookTypeKey = "HIPC.Hook";

        /// <summary>
        /// The key named for vent type in HIPC data
        /// </summary>
        public const string VentTypeKey = "HIPC.Vent";

        /// <summary>
        /// The key name for tubing type in HIPC data
        /// </summary>
        public const string TubingTypeKey = "HIPC.Tubing";

        /// <summary>
        /// Used for deciding in addition to the style whether to use speaker position abutment setting in fitting when speaker is present
        /// </summary>
        public const string AttachmentMethodKey = "HIPC.AttachmentMethod";

        /// <summary>
        /// This is a possible value for AttachmentMethodKey. It sits next to the style when
        /// deciding whether the speaker position abutment setting applies.
        /// </summary>
        public const string AttachmentMethodAbutment = "HIPC.AttachmentMethod.Abutment";

        /// <summary>
        /// This is a possible value for AttachmentMethodKey.
        /// </summary>
        public const string AttachmentMethodSoftband = "HIPC.AttachmentMethod.Softband";

        /// <summary>
        /// This is a possible value for AttachmentMethodKey. The stored text ends in "Implanted"
        /// while the constant name ends in "Implant", so search by the value when matching data.
        /// </summary>
        public const string AttachmentMethodImplant = "HIPC.AttachmentMethod.Implanted";
    }
}
