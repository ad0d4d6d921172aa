namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for feedback manager trimmers.
    /// </summary>
    public static class FeedbackManagerConstants
    {
        /// <summary>
        /// Anti feedback unit in feedback manager.
        /// </summary>
        public const string TrimmerUnit = "AntiFeedback";

        /// <summary>
        /// Trimmer name for the antifeedback switch.
        /// </summary>
        public const string TrimmerName = "AntiFeedbackFMSwitch";

        /// <summary>
        /// Trimmer name for the Limit source rule enable switch
        /// </summary>
        public const string LimitSourceTrimmerName = "LimitSource";

        /// <summary>
        /// Trimmer name for the Limit action rule enable switch
        /// </summary>
        public const string LimitActionHiTrimmerName = "LimitActionHi";

        /// <summary>
        /// Off value for antifeedback switch (Almost unused, so not localized).
        /// </summary>
        public const string OffValue = "Off";
    }
}
