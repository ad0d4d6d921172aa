/*
 * Collects the string values under which conditions are identified, as const fields with no
 * behavior; the names read as Can, Is and Hcp-selection checks. Because they are const, the values
 * are compiled into each referencing assembly, so a change needs those callers rebuilt. Each value
 * matches its member name, either as a literal or through nameof.
 */
namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// This class defines names of Prism Application Conditions that are used in Views.
    /// </summary>
    public static class ApplicationConditionsNames
    {
        public const string CanExecuteAutoConnect = "CanExecuteAutoConnect";
        public const string CanShowFeedbackCurve = "CanShowFeedbackCurve";
        public const string CanVerifyAcousticsDuringNavigation = "CanVerifyAcousticsDuringNavigation";
        public const string CanExecutePreviousFeedbackCurve = "CanExecutePreviousFeedbackCurve";
        public const string HcpEditingClient = "HcpEditingClient";
        public const string HcpFamilySelected = "HcpFamilySelected";
        public const string HcpInstrumentSelected = "HcpInstrumentSelected";
        /// <summary>
        /// nameof here and on two later entries ties the value to the identifier, so renaming the
        /// field also changes the string.
        /// </summary>
        public const string SessionHasInstruments = nameof(SessionHasInstruments);
        public const string HcpSelectedClients = "HcpSelectedClients";
        public const string CanShowTargetCurveInFLogram = nameof(CanShowTargetCurveInFLogram);

        public const string HcpSingleClientOrSingleSessionSelected = "HcpSingleClientOrSingleSessionSelected";

        public const string IsFeedbackIndicatorAvailable = "IsFeedbackIndicatorAvailable";
        public const string IsFeedbackIndicatorEnabledInTool = "IsFeedbackIndicatorEnabledInTool";
        public const string IsInQuickTools = "IsInQuickTools";
        public const string IsSaveInProgress = "IsSaveInProgress";
        public const string IsTinnitusAvailable = nameof(IsTinnitusAvailable);
        public const string P1Selected = "P1Selected";
        public const string QuickToolsEnabledForClient = "QuickToolsEnabledForClient";
        public const string IsTransferSettingsActive = "IsTransferSettingsActive";
    }
}
