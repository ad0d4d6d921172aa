/*
 * Holds the string names under which shared application commands are identified, grouped by area:
 * the drop-down panel, battery state, trial and user-count notifications, module id, client
 * switching, support, onboarding and help, battery serial numbers, Verifit probe-tube placement
 * and represcription. Most values come from nameof, so each value equals its constant's name and
 * renaming the constant changes the string that every user of that name must match. The few
 * literal values below do not follow that pattern and keep their text when the constant is
 * renamed.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// General purpose application commands.
    /// </summary>
    /// <remarks>
    /// The term 'general' implies that these commands are currently shared by multiple code modules, and they
    /// must be residing in the SharedUI module. While introducing these commands we observed an immediate need
    /// for them, but a further analysis is still advisable to move them to a different module.
    /// </remarks>
    public static class ApplicationSharedCommandsNames
    {
        /// <summary>
        /// With nameof the value is the identifier text itself, so ExpandDropDownPanel has the
        /// value "ExpandDropDownPanel".
        /// </summary>
        public const string ExpandDropDownPanel = nameof(ExpandDropDownPanel);
        public const string CollapseDropDownPanel = nameof(CollapseDropDownPanel);
        public const string CancelAutoFitRemModuleSelection = nameof(CancelAutoFitRemModuleSelection);

        public const string RefreshBatteryState = nameof(RefreshBatteryState);

        /// <summary>
        /// These three keep the Command suffix in both the constant name and its value.
        /// </summary>
        public const string ShowTrialPeriodDurationNotificationIfNeededCommand = nameof(ShowTrialPeriodDurationNotificationIfNeededCommand);
        public const string ShowTrialPeriodAlreadyEndedNotificationCommand = nameof(ShowTrialPeriodAlreadyEndedNotificationCommand);
        public const string ShowUserCountReachedNotificationCommand = nameof(ShowUserCountReachedNotificationCommand);

        public const string SetModuleId = nameof(SetModuleId);

        /// <summary>
        /// This is a literal with a To_ prefix and an underscore, so the value "To_SwitchClient"
        /// differs from the constant name; ToEnd and the two battery protection constants below use
        /// the same form.
        /// </summary>
        public const string ToSwitchClient = "To_SwitchClient";
        public const string ConfirmSwitchClient = nameof(ConfirmSwitchClient);
        public const string BlockClientSwitch = nameof(BlockClientSwitch);
        public const string ToEnd = "To_End";
        /// <summary>
        /// The value here differs from the name by more than the prefix, because it inserts
        /// PromptToSave; a search for the constant's name text will not find the value.
        /// </summary>
        public const string ToBatteryProtectionModeBeforeClientStep = "To_PromptToSaveBatteryProtectionModeBeforeClientStep";
        public const string ToBatteryProtectionModeBeforeQuit = "To_PromptToSaveBatteryProtectionModeBeforeQuit";

        /// <summary>
        /// The value carries a Command suffix that the constant name lacks, so the two can't be
        /// used in place of each other as strings.
        /// </summary>
        public const string ProcessInstrumentHazardsWarnings = "ProcessInstrumentHazardsWarningsCommand";
        public const string SaveSupportFile = nameof(SaveSupportFile);
        public const string OpenOnboarding = nameof(OpenOnboarding);
        public const string OpenOnboardingOnTrigger = nameof(OpenOnboardingOnTrigger);
        public const string OpenHelp = nameof(OpenHelp);
        public const string OpenWebsite = nameof(OpenWebsite);
        public const string StartAutoDetect = nameof(StartAutoDetect);

        public const string OpenBatteriesSerialNumberView = nameof(OpenBatteriesSerialNumberView);
        public const string CloseBatteriesSerialNumberView = nameof(CloseBatteriesSerialNumberView);

        public const string OpenVerifitAssistedProbeTubePlacementView = nameof(OpenVerifitAssistedProbeTubePlacementView);
        public const string SendConfigurationToVerifit = nameof(SendConfigurationToVerifit);
        public const string CloseVerifitAssistedProbeTubePlacement = nameof(CloseVerifitAssistedProbeTubePlacement);

        public const string UpdateStatusOfVerifitLinkVentingAutoselectionDialog = nameof(UpdateStatusOfVerifitLinkVentingAutoselectionDialog);

        /// <summary>
        /// The represcription entries below are separate whole strings;
        /// ReprescriptionDrivenByStateMachineIgnoreEvents is its own name and is not a variant of
        /// the one before it.
        /// </summary>
        public const string UpdateStatusOfDisclaimerAPTP = nameof(UpdateStatusOfDisclaimerAPTP);
        public const string ReprescribeIfSuggested = nameof(ReprescribeIfSuggested);
        public const string ReprescriptionDrivenByStateMachine = nameof(ReprescriptionDrivenByStateMachine);
        public const string ReprescriptionDrivenByStateMachineIgnoreEvents = nameof(ReprescriptionDrivenByStateMachineIgnoreEvents);
    }
}
