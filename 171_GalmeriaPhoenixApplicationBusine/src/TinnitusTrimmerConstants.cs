namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Tinnitus Trimmer constants
    /// </summary>
    public static class TinnitusTrimmerConstants
    {
        /// <summary>
        /// Name of the unit that contains the Tinnitus trimmers
        /// </summary>
        public const string UnitName = "Tinnitus";

        /// <summary>
        /// The Tinnitus On/Off trimmer name
        /// </summary>
        public const string TinnitusOnOffTrimmerName = "TinnitusOnOff";

        /// <summary>
        /// The Mute microphone trimmer name
        /// </summary>
        public const string MuteMicrophoneTrimmerName = "MuteMicrophone";

        /// <summary>
        /// The LevelSteeringOn trimmer name
        /// </summary>
        public const string LevelSteeringOnTrimmerName = "LevelSteeringOn";

        /// <summary>
        /// The amplitude modulation trimmer name
        /// </summary>
        public const string AmplitudeModulationTrimmerName = "AmplitudeModulation";

        /// <summary>
        /// The trimmer name for FilterSettingsStoreTrimmer 
        /// </summary>
        public const string FilterSettingsStoreTrimmerName = "FilterSettingsStore";

        /// <summary>
        /// The trimmer name for collapsed FilterSettingsStoreTrimmer 
        /// </summary>
        public const string FilterSettingsStoreCollapsedTrimmerName = "CollapsedFilterSettingsStore";

        /// <summary>
        /// The trimmer name for collapsed 3 FilterSettingsStoreTrimmer 
        /// </summary>
        public const string FilterSettingsStoreCollapsed3TrimmerName = "Collapsed3ShapingLevel";

        /// <summary>
        /// The trimmer name for collapsed 6 FilterSettingsStoreTrimmer 
        /// </summary>
        public const string FilterSettingsStoreCollapsed6TrimmerName = "Collapsed6ShapingLevel";

        /// <summary>
        /// The trimmer name for collapsed 16 FilterSettingsStoreTrimmer 
        /// </summary>
        public const string FilterSettingsStoreCollapsed16TrimmerName = "Collapsed16ShapingLevel";

        /// <summary>
        /// The Overall Volume trimmer name
        /// </summary>
        public const string OverallVolumeTrimmerName = "OverallVolume";

        /// <summary>
        /// The Noise Type trimmer name
        /// </summary>
        public const string NoiseTypeTrimmerName = "NoiseType";

        /// <summary>
        /// The Volume Control Range trimmer name
        /// </summary>
        public const string VolumeControlRangeTrimmerName = "VolumeControlRange";

        /// <summary>
        /// The Tinnitus On/Off trimmer value for option On
        /// </summary>
        public const string TinnitusOnOffTrimmerValueOn = "On";

        /// <summary>
        /// The Tinnitus On/Off trimmer value for option Off
        /// </summary>
        public const string TinnitusOnOffTrimmerValueOff = "Off";

        /// <summary>
        /// The Max Wearing Time trimmer name
        /// </summary>
        public const string MaxWearingTimeTrimmerName = "MaxWearingTime";

        /// <summary>
        /// The Max Wearing Time with Max Volume Control trimmer name
        /// </summary>
        public const string MaxWearingTimeMaxVolumeControlTrimmerName = "MaxWearingTimeMaxVC";
    }
}
