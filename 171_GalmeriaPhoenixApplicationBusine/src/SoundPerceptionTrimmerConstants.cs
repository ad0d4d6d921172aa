namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Sound Perception Trimmer constants
    /// </summary>
    public static class SoundPerceptionTrimmerConstants
    {
        /// <summary>
        /// Name of the unit that contains the Sound Perception trimmers
        /// </summary>
        public const string UnitName = "SoundPerception";

        /// <summary>
        /// The Brightness trimmer name
        /// </summary>
        public const string BrightnessTrimmerName = "BrightnessPerception";

        /// <summary>
        /// The Fullness trimmer name
        /// </summary>
        public const string FullnessTrimmerName = "FullnessPerception";

        /// <summary>
        /// The Softness trimmer name
        /// </summary>
        public const string SoftnessTrimmerName = "SoftSoundPerception";
    }
}
