namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for volume control trimmers.
    /// </summary>
    public static class VolumeControlTrimmerConstants
    {
        /// <summary>
        /// Volume control trimmer unit.
        /// </summary>
        public const string VolumeControlUnit = "VolumeControl";

        /// <summary>
        /// Technical trimmer unit.
        /// </summary>
        public const string TechnicalTrimmerUnit = "Technical";

        /// <summary>
        /// Volumec control trimmer name.
        /// </summary>
        public const string ReserveGainTrimmer = "ReserveGain";

        /// <summary>
        /// Volume control limit threshold trimmer name
        /// </summary>
        public const string VolumeControlLimitThresholdTrimmer = "VolumeControlLimitThreshold";

        /// <summary>
        /// Volume control range trimmer name.
        /// </summary>
        public const string VolumeControlRangeTrimmer = "VolumeControlRangeHCP";

        /// <summary>
        /// Volume control step size trimmer name.
        /// </summary>
        public const string VolumeControlStepSizeTrimmer = "VolumeControlStepSize";

        /// <summary>
        /// Volume control range trimmer name. Not for localizing
        /// </summary>
        public const string VolumeControlRangeTrimmerName = "VCRange";

        /// <summary>
        /// Volume control range trimmer name for Transfer Settings
        /// </summary>
        public const string VolumeControlRangeHCPForTransferSettingsTrimmer = "VolumeControlRangeHCPForTransferSettings";
    }
}
