/*
 * Lists further condition names used across applications, including standalone mode, the feedback
 * shield, connection state, drop-down collapse, remote assistance and AutoFit states. Several
 * values are literals that differ from their constant names.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Enumeration of conditional names, which are most globally used in applications.
    /// </summary>
    /// <remarks>
    /// These conditional names may be dependent on the <see cref="ApplicationMode"/>.
    /// </remarks>
    public static class CommonApplicationConditionsNames
    {
        public const string IsStandalone = nameof(CommonApplicationConditionsNames.IsStandalone);
        public const string IsThreeStateFeedbackShield = nameof(CommonApplicationConditionsNames.IsThreeStateFeedbackShield);
        /// <summary>
        /// This dotted literal is unrelated to the constant name, so the condition is identified
        /// only by "DetectConnectCommandWrapper.ConnectingRequestInProgress".
        /// </summary>
        public const string ConnectRequestPending = "DetectConnectCommandWrapper.ConnectingRequestInProgress";
        public const string CanCollapseDropDownPanel = nameof(CommonApplicationConditionsNames.CanCollapseDropDownPanel);
        public const string RemoteAssistanceDisabled = nameof(CommonApplicationConditionsNames.RemoteAssistanceDisabled);
        public const string RemoteAssistanceEnabled = nameof(CommonApplicationConditionsNames.RemoteAssistanceEnabled);
        public const string RemoteAssistanceIsBeforeVisit = nameof(CommonApplicationConditionsNames.RemoteAssistanceIsBeforeVisit);
        public const string IsRemoteAssistanceSessionFinalizationCanceled = nameof(CommonApplicationConditionsNames.IsRemoteAssistanceSessionFinalizationCanceled);
        /// <summary>
        /// The three AutoFit values use an "AutoFit." prefix. The value at 465 ends in "His" while
        /// its constant ends in "HIs", so any comparison by string must use the value's casing.
        /// </summary>
        public const string AutoFitIsConnectingToRemModule = "AutoFit.IsConnectingToRemModule";
        public const string AutoFitIsConnectingToHIs = "AutoFit.IsConnectingToHis";
        public const string AutoFitIsInSimulationMode = "AutoFit.IsInSimulationMode";
        public const string IsInSituActive = nameof(CommonApplicationConditionsNames.IsInSituActive);
    }
}
