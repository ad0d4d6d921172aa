namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Rem Control constants
    /// </summary>
    public static class RemControlTrimmerConstants
    {
        /// <summary>
        /// Name of the unit that contains the REM control trimmers
        /// </summary>
        public const string UnitName = "REMControl";

        /// <summary>
        /// The Rem Antifeedback on trimmer name
        /// </summary>
        public const string RemAntiFeedbackOnTrimmerName = "REMAntiFeedbackOn";
    }
}
