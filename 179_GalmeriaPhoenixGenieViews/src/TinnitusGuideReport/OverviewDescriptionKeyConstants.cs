namespace Galmeria.Phoenix.GenieViews.TinnitusGuideReport
{
    /// <summary>
    /// Constants used for building string keys for tinnitus settings overview.
    /// </summary>
    internal static class OverviewDescriptionKeyConstants
    {
        /// <summary>
        /// Each prefix is this common root plus one infix. For example, the program-switch prefix
        /// is "String.TinnitusGuideReport.ProgramChange.".
        /// </summary>
        private const string TinnitusGuideReportPrefix = "String.TinnitusGuideReport.";
        private const string ProgramSwitchInfix = "ProgramChange.";
        private const string TinnitusVolumeControlInfix = "VolumeControl.Tinnitus.";
        private const string PushButtonVariantInfix = "PushButtonVariant.";

        /// <summary>
        /// Gets the program switch settings key prefix.
        /// </summary>
        public static string ProgramSwitchDescriptionKeyPrefix
        {
            // Callers append a setting-specific suffix to build a full string-resource key, so the
            // trailing dot here must stay.
            get { return TinnitusGuideReportPrefix + ProgramSwitchInfix; }
        }

        /// <summary>
        /// Gets the volume control settings key prefix.
        /// </summary>
        public static string TinnitusVolumeControlDescriptionKeyPrefix
        {
            get { return TinnitusGuideReportPrefix + TinnitusVolumeControlInfix; }
        }

        /// <summary>
        /// Gets the push button settings key prefix.
        /// </summary>
        public static string PushButtonVariantKeyPrefifx
        {
            get { return TinnitusGuideReportPrefix + PushButtonVariantInfix; }
        }
    }
}
