/*
 * Lists the string names under which globally used conditions are identified: whether the selected
 * instruments allow continuing, whether clients are available, the state of the probe guide,
 * in-situ audiometry and feedback measuring, and whether features such as battery protection,
 * rechargeability, call control, tinnitus, settings transfer and audible indicators are supported
 * or enabled. Each value except one is produced by nameof on the class-qualified member. That form
 * still yields only the member name, so the values carry no class prefix. A name changes whenever
 * its constant is renamed, except for the literal one, which keeps its text.
 */
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using System.Windows.Shell;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Enumeration of conditional names, which are most globally used in applications.
    /// </summary>
    public static class ApplicationSharedConditionsNames
    {
        /// <summary>
        /// nameof(ApplicationSharedConditionsNames.CanContinueWithSelectedInstruments) evaluates to
        /// "CanContinueWithSelectedInstruments", not to the qualified path.
        /// </summary>
        public const string CanContinueWithSelectedInstruments = nameof(ApplicationSharedConditionsNames.CanContinueWithSelectedInstruments);
        public const string ClientsAvailable = nameof(ApplicationSharedConditionsNames.ClientsAvailable);
        public const string DemoFlexForceUpdateRequested = nameof(ApplicationSharedConditionsNames.DemoFlexForceUpdateRequested);
        public const string DetermineToShowDialog = nameof(ApplicationSharedConditionsNames.DetermineToShowDialog);
        public const string HcpClientOrSessionSelected = nameof(ApplicationSharedConditionsNames.HcpClientOrSessionSelected);
        public const string IsFeedbackManagerMeasuring = nameof(ApplicationSharedConditionsNames.IsFeedbackManagerMeasuring);
        public const string IsInSituAudiogramSelected = nameof(ApplicationSharedConditionsNames.IsInSituAudiogramSelected);
        public const string IsInSituAudiometryActive = nameof(ApplicationSharedConditionsNames.IsInSituAudiometryActive);
        public const string IsInSituAudiometryViewActive = nameof(ApplicationSharedConditionsNames.IsInSituAudiometryViewActive);
        public const string IsProbeGuideMeasuring = nameof(ApplicationSharedConditionsNames.IsProbeGuideMeasuring);
        public const string IsProbeGuideOpened = nameof(ApplicationSharedConditionsNames.IsProbeGuideOpened);
        /// <summary>
        /// This literal value differs from the constant name, so the condition is identified by the
        /// string "IsProbeGuideOpeningWhenVerifitIsUncalibrated", and renaming this constant leaves
        /// that string unchanged.
        /// </summary>
        public const string IsErrorReceivedWhileProbeGuideIsOpening = "IsProbeGuideOpeningWhenVerifitIsUncalibrated";
        public const string IsBatteryProtectionModeSupported = nameof(ApplicationSharedConditionsNames.IsBatteryProtectionModeSupported);
        public const string IsRechargeabilitySupported = nameof(ApplicationSharedConditionsNames.IsRechargeabilitySupported);
        public const string IsCallControlSupported = nameof(ApplicationSharedConditionsNames.IsCallControlSupported);
        public const string IsTinnitusEnabled = nameof(ApplicationSharedConditionsNames.IsTinnitusEnabled);
        /// <summary>
        /// This is a separate string from IsTinnitusEnabled above, and nothing in this class ties
        /// the two values together.
        /// </summary>
        public const string IsTinnitusSupportedAndEnabled = nameof(ApplicationSharedConditionsNames.IsTinnitusSupportedAndEnabled);
        public const string IsTransferSettingsEnabled = nameof(ApplicationSharedConditionsNames.IsTransferSettingsEnabled);
        public const string IsAudibleIndicatorsOnSEUSSupported = nameof(ApplicationSharedConditionsNames.IsAudibleIndicatorsOnSEUSSupported);
        // ReSharper disable once InconsistentNaming
        public const string IsTelririaProgrammerInOffsiteSession = nameof(ApplicationSharedConditionsNames.IsTelririaProgrammerInOffsiteSession);
    }
}
