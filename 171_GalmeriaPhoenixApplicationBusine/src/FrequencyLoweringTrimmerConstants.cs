namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for Frequency lowering fitting prototype.
    /// </summary>
    public static class FrequencyLoweringTrimmerConstants
    {
        /// <summary>
        /// Frequency Lowering trimmer unit.
        /// </summary>
        public const string TrimmerUnit = "FrequencyLowering";

        /// <summary>
        /// Frequency Lowering Enable trimmer name.
        /// </summary>
        public const string FrequencyLoweringEnableTrimmerName = "FrequencyLoweringEnable";

        /// <summary>
        /// Binaural Frequency Lowering Enable trimmer name.
        /// </summary>
        public const string BinauralFrequencyLoweringEnableTrimmerName = "BinauralFrequencyLoweringEnable";

        /// <summary>
        /// Frequency Lowering trimmer On value.
        /// </summary>
        public const string OnValue = "On";

        /// <summary>
        /// Frequency Lowering trimmer Off value.
        /// </summary>
        public const string OffValue = "Off";

        /// <summary>
        /// Retain Source trimmer name.
        /// </summary>
        public const string RetainSourceTrimmerName = "RetainSource";

        /// <summary>
        /// Configuration trimmer name.
        /// </summary>
        public const string ConfigurationTrimmerName = "Configuration";

        /// <summary>
        /// Prescribed Configuration trimmer name.
        /// </summary>
        public const string PrescribedConfigurationTrimmerName = "PrescribedConfiguration";

        /// <summary>
        /// Weight trimmer name.
        /// </summary>
        public const string WeightTrimmerName = "Weight";

        /// <summary>
        /// Enabled frequencies boundary trimmer name.
        /// </summary>
        public const string EnabledFrequenciesBoundaryTrimmerName = "HighFreqAttSrcBandBoundary";
    }
}
