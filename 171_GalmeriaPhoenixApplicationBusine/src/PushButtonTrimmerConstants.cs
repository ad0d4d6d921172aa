namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for button mode trimmers.
    /// </summary>
    public static class PushButtonTrimmerConstants
    {
        /// <summary>
        /// Unit name for fitting technical trimmers
        /// </summary>
        public const string TechnicalTrimmerUnit = "Technical";

        /// <summary>
        /// Control direction not available value for control direction trimmers.
        /// </summary>
        public const string ControlDirectionNotAvailable = "NotAvailable";

        /// <summary>
        /// Trimmer value for control direction trimmers.
        /// </summary>
        public const string ControlDirectionValueUp = "Up";

        /// <summary>
        /// Trimmer value for control direction trimmers.
        /// </summary>
        public const string ControlDirectionValueDown = "Down";

        /// <summary>
        /// Trimmer value for control direction trimmers.
        /// </summary>
        public const string ControlDirectionValueTurnAround = "TurnAround";

        /// <summary>
        /// The trimmer name for Control Direction switch.
        /// </summary>
        public const string ControlDirectionTrimmerName = "ControlDirectionOnOff";

        /// <summary>
        /// The trimmer name for Tinnitus Control Direction switch.
        /// </summary>
        public const string TinnitusControlDirectionTrimmerName = "TinnitusControlDirectionOnOff";

        /// <summary>
        /// Local control unit trimmer.
        /// </summary>
        public const string SwitchUnit = "LocalControl";

        /// <summary>
        /// Trimmer unit for binaural buttons mode.
        /// </summary>
        public const string BinauralTrimmerUnit = "Binaural";

        /// <summary>
        /// Trimmer unit for volume control.
        /// </summary>
        public const string VolumeControlTrimmerUnit = "VolumeControl";

        /// <summary>
        /// Volume control trimmer.
        /// </summary>
        public const string VolumeControlTrimmer = "VolumeControlOnOff";

        /// <summary>
        /// Technical volume control trimmer
        /// </summary>
        public const string VolumeControlTechnicalTrimmer = "VolumeControlOnOffTechnical";

        /// <summary>
        /// Binaural volume control trimmer.
        /// </summary>
        public const string BinauralVolumeControlTrimmer = "BinauralVolumeControlOnOff";

        /// <summary>
        /// Tinnitus volume control trimmer.
        /// </summary>
        public const string TinnitusVolumeControlTrimmer = "TinnitusVolumeControlOnOff";

        /// <summary>
        /// Tinnitus volume control trimmer.
        /// </summary>
        public const string BinauralTinnitusVolumeControlTrimmer = "BinauralTinnitusVolumeControlOnOff";

        /// <summary>
        /// Volume control range trimmer.
        /// </summary>
        public const string VolumeControlRangeHCPTrimmer = "VolumeControlRangeHCP";

        /// <summary>
        /// Volume control stepping range trimmer.
        /// </summary>
        public const string VolumeControlStepSizeTrimmer = "VolumeControlStepSize";

        /// <summary>
        /// Technical volume control stepping range trimmer.
        /// </summary>
        public const string VolumeControlStepSizeTrimmerTechnical = "VolumeControlStepSizeTechnical";

        /// <summary>
        /// Program switch trimmer.
        /// </summary>
        public const string ProgramSwitchTrimmer = "ProgramChangeOnOff";

        /// <summary>
        /// Binaural program switch trimmer.
        /// </summary>
        public const string BinauralProgramSwitchTrimmer = "BinauralProgramChangeOnOff";

        /// <summary>
        /// Mute trimmer.
        /// </summary>
        public const string MuteTrimmer = "MuteOnOff";

        /// <summary>
        /// Binaural mute trimmer.
        /// </summary>
        public const string BinauralMuteTrimmer = "BinauralMuteOnOff";

        /// <summary>
        /// Call control trimmer.
        /// </summary>
        public const string CallControlTrimmer = "CallControlOnOff";

        /// <summary>
        /// Should be consistent with the control direction true option.
        /// </summary>
        public const string True = "Enable";

        /// <summary>
        /// Should be consistent with the control direction false option.
        /// </summary>
        public const string False = "Disable";

        /// <summary>
        /// Should be consistent with the control direction not available option.
        /// </summary>
        public const string NotAvailable = "NotAvailable";
    }
}
