namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Exhausted list of constants for Visual indicators trimmers.
    /// Trimmer Demo ID required to construct demos of visual flash sequences (in languages which
    /// do not support the LedSequenceGenHelper).
    /// </summary>
    public static class VisualIndicatorsTrimmerConstants
    {
        /// <summary>
        /// Unit name for Visual indicators trimmers.
        /// </summary>
        public const string IndicatorGeneralUnit = "IndicatorVisual";

        /// <summary>
        /// Trimmer name for the continuous blinking trimmer.
        /// </summary>
        public const string ContinuousBlinkingTrimmer = "ContinuousBlinkingOnOff";

        /// <summary>
        /// Trimmer name for the startup blinking trimmer.
        /// </summary>
        public const string StartupBlinkingTrimmer = "StartupBlinkingOnOff";

        /// <summary>
        /// Demo ID of the startup blinking trimmer.
        /// </summary>
        public const string StartupBlinkingDemoId = "StartupBlinking";

        /// <summary>
        /// Trimmer name for the shutdown blinking trimmer.
        /// </summary>
        public const string ShutdownBlinkingTrimmer = "ShutdownBlinkingOnOff";

        /// <summary>
        /// Demo ID of the shutdown blinking trimmer.
        /// </summary>
        public const string ShutdownBlinkingDemoId = "ShutdownBlinking";

        /// <summary>
        /// Trimmer name for the program change blinking trimmer.
        /// </summary>
        public const string ProgramBlinkingTrimmer = "ProgramBlinkingOnOff";

        /// <summary>
        /// Demo ID of the program change blinking trimmer.
        /// </summary>
        public const string ProgramBlinkingDemoId = "ProgramBlinking";

        /// <summary>
        /// Trimmer name for the volume control blinking trimmer.
        /// </summary>
        public const string PreferredVolumeControlBlinkingTrimmer = "PreferredVolumeControlBlinkingOnOff";

        /// <summary>
        /// Demo ID of the volume control blinking trimmer.
        /// </summary>
        public const string PreferredVolumeControlBlinkingDemoId = "PreferredVolumeControlBlinking";

        /// <summary>
        /// Trimmer name for the volume control limit blinking trimmer.
        /// </summary>
        public const string VolumeControlLimitBlinkingTrimmer = "VolumeControlLimitBlinkingOnOff";

        /// <summary>
        /// Demo ID of the volume control limit blinking trimmer.
        /// </summary>
        public const string VolumeControlLimitBlinkingDemoId = "VolumeControlLimitBlinking";

        /// <summary>
        /// Trimmer name for the volume control step blinking trimmer.
        /// </summary>
        public const string VolumeControlStepBlinkingTrimmer = "VolumeControlStepBlinkingOnOff";

        /// <summary>
        /// Demo ID of the volume control step blinking trimmer.
        /// </summary>
        public const string VolumeControlStepBlinkingDemoId = "VolumeControlStepBlinking";

        /// <summary>
        /// Trimmer name for the mute blinking trimmer.
        /// </summary>
        public const string MuteBlinkingTrimmer = "MuteBlinkingOnOff";

        /// <summary>
        /// Demo ID of the mute blinking trimmer.
        /// </summary>
        public const string MuteBlinkingDemoId = "MuteBlinking";

        /// <summary>
        /// Trimmer name for the battery pre-warning blinking trimmer.
        /// </summary>
        public const string BatteryPreWarningBlinkingTrimmer = "BatteryPreWarningBlinkingOnOff";

        /// <summary>
        /// Demo ID of the battery pre-warning trimmer.
        /// </summary>
        public const string BatteryPreWarningBlinkingDemoId = "BatteryPreWarningBlinking";

        /// <summary>
        /// Trimmer name for the battery charging blinking trimmer.
        /// </summary>
        public const string BatteryChargingBlinkingTrimmer = "BatteryChargingBlinkingOnOff";

        /// <summary>
        /// Demo ID of the battery charging blinking trimmer.
        /// </summary>
        public const string BatteryChargingBlinkingDemoId = "BatteryChargingBlinking";

        /// <summary>
        /// Trimmer name for the flight mode blinking trimmer.
        /// </summary>
        public const string FlightModeBlinkingTrimmer = "FlightModeBlinkingOnOff";

        /// <summary>
        /// Demo ID of the flight mode blinking trimmer.
        /// </summary>
        public const string FlightModeBlinkingDemoId = "FlightModeBlinking";

        /// <summary>
        /// Trimmer name for the error mode blinking trimmer.
        /// </summary>
        public const string ErrorModeBlinkingTrimmer = "ErrorModeBlinkingOnOff";

        /// <summary>
        /// Demo ID of the error mode blinking trimmer.
        /// </summary>
        public const string ErrorModeBlinkingDemoId = "ErrorModeBlinking";

        /// <summary>
        /// Trimmer name for the LeakageHandler mode blinking trimmer.
        /// </summary>
        public const string LeakageHandlerBlinkingTrimmer = "LeakageHandlerBlinkingOnOff";

        /// <summary>
        /// Demo ID of the LeakageHandler mode blinking trimmer.
        /// </summary>
        public const string LeakageHandlerBlinkingDemoId = "LeakageHandlerBlinking";

        /// <summary>
        /// Trimmer name for the Bluetooth pairing mode blinking trimmer.
        /// </summary>
        public const string BluetoothPairingBlinkingTrimmer = "BluetoothPairingBlinkingOnOff";

        /// <summary>
        /// Demo ID of the Bluetooth pairing mode blinking trimmer.
        /// </summary>
        public const string BluetoothPairingBlinkingDemoId = "BluetoothPairingBlinking";

        /// <summary>
        /// Trimmer value to be used for enabling blink.
        /// "Option": "Enable"
        /// </summary>
        public const string TrueValue = "Enable";

        /// <summary>
        /// Trimmer value to be used for disabling blink.
        /// "Option": "Disable"
        /// </summary>
        public const string FalseValue = "Disable";
    }
}
